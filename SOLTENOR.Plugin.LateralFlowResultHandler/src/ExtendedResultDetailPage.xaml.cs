/*
 * Code-behind for a Xamarin.Forms page that builds its XAML-defined layout on construction and
 * names "Detail" as its region through GetRegionName.
 */
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    public partial class ExtendedResultDetailPage: ContentPage, IRegionView
    {
        public ExtendedResultDetailPage()
        {
            InitializeComponent();
        }
        public string GetRegionName()
        {
            return "Detail";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }
    }
}
