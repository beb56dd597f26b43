/*
 * Modal page for the EULA that asks for acceptance, placed in the Detail region.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.Eula
{
    public partial class EulaPage : ContentPage, IRegionView, IModalPage
    {

        public EulaPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so it cannot dismiss the EULA.
        /// </summary>
        protected override bool OnBackButtonPressed () {
            return true;
        }
            
    }
}
