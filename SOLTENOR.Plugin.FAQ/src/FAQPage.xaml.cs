/*
 * Loads the FAQ page's XAML layout and names "Detail" as the region that hosts the page.
 */
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.FAQ
{
    public partial class FAQPage : ContentPage, IRegionView
    {
        public FAQPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }
    }
}
