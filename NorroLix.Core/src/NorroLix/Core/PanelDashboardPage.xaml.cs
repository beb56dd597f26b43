using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework;
using SOLTENOR.Plugin.Dashboard.FourPanel;

namespace NorroLix.Core
{
    /// <summary>
    /// Panel Dashboard Page
    /// </summary>
    public partial class PanelDashboardPage : ContentPage, IRegionView, INavigationRoot
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PanelDashboardPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fixed Regional Injection
        /// </summary>
        /// <returns>Region Name</returns>
        public string GetRegionName()
        {
            return RegionConstants.Detail; // Main
        }

        /// <summary>
        /// Base OnAppearing is not called here; the page only flags the view model as loading, and
        /// the view model is expected to clear that flag itself.
        /// </summary>
        protected async override void OnAppearing()
        {
            (BindingContext as PanelDashboardViewModel).IsLoading = true;
        }
    }
}
