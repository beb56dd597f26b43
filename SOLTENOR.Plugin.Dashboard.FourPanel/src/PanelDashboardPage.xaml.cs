/*
 * Page for the dashboard, placed in the Detail region. Building it turns on the swipe gesture of
 * the Root master-detail page, and each appearance sets the view model's IsLoading to true.
 */
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.Dashboard.FourPanel
{
    public partial class PanelDashboardPage : ContentPage, IRegionView, INavigationRoot
    {
        public PanelDashboardPage()
        {
            InitializeComponent();
            Title = "HOME";
            (Soltenor.Resolve<IRegionService>().ResolveRegion("Root") as MasterDetailPage).IsGestureEnabled = true;

        }

        public string GetRegionName()
        {
            return "Detail";
        }

        /// <summary>
        /// BindingContext must already be a PanelDashboardViewModel when the page appears.
        /// </summary>
        protected override async void OnAppearing()
        {
            (BindingContext as PanelDashboardViewModel).IsLoading = true;

        }
    }
}
