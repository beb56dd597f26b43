/*
 * Page for the purchasing view, placed in the Detail region under the name that GetRegionName
 * returns.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.Dashboard.FourPanel
{
    public partial class PurchasingTestPage : ContentPage, IRegionView
    {
        public PurchasingTestPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }
    }
}
