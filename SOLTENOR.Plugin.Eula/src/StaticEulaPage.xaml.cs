/*
 * Modal page for the static EULA view, placed in the Detail region.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.Eula
{
    public partial class StaticEulaPage : ContentPage, IRegionView, IModalPage
    {

        public StaticEulaPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so this page cannot be left that way.
        /// </summary>
        protected override bool OnBackButtonPressed () {
            return true;
        }
            
    }
}
