/*
 * Question introduction page placed in the detail region; its custom back action calls
 * OnBackButtonPressed, so navigation-bar back taps follow the same path as the hardware back key.
 */
using Xamarin.Forms;

using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.ResultDetail.NorroLix;
using SOLTENOR.PluginFramework;

namespace NorroLix.Core
{
    /// <summary>
    /// Default Questions Introduction Page
    /// </summary>
    public partial class QuestionsIntroPage : SOLTENORContentPage, IRegionView
    {
        /// <summary>
        /// Language and resource services resolved once at construction.
        /// </summary>
        ILanguageProvider languageProvider;
        IResourceProxy resourceProxy;
        public QuestionsIntroPage()
        {
            InitializeComponent();
            languageProvider = Soltenor.Resolve<ILanguageProvider>();
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            // The override flag is set before the custom action that it enables.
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
