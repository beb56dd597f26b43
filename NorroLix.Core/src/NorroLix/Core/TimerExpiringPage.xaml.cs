using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorroLix.Core
{
    /// <summary>
    /// Timer Expiring Page
    /// </summary>
    public partial class TimerExpiringPage : SOLTENORContentPage, IRegionView
    {
        ILanguageProvider languageProvider;
        IResourceProxy resourceProxy;

        /// <summary>
        /// Constructor
        /// </summary>
        public TimerExpiringPage()
        {
            InitializeComponent();
            // The providers are resolved once, at construction, for use by this page.
            languageProvider = Soltenor.Resolve<ILanguageProvider>();
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            // Back presses go to OnBackButtonPressed; this page does not override it, so the base
            // handling applies.
            EnableBackButtonOverride = true;
            CustomBackButtonAction = () =>
              {
                  // Button We Want To Override
                  OnBackButtonPressed();
              };
        }

        /// <summary>
        /// Fixed Regional Injection
        /// </summary>
        /// <returns>Region Name</returns>
        public string GetRegionName()
        {
            return RegionConstants.Detail; // Main
        }
    }
}
