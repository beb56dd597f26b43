/*
 * Modal page that gets the language and resource services when it is built and, when the back
 * button is pressed, restarts the app through AppStartUp instead of going back.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace NorroLix.Core
{
    public partial class EULADisagreePage : ContentPage, IModalPage
    {
        ILanguageProvider languageProvider;
        IResourceProxy resourceProxy;
        public EULADisagreePage()
        {
            InitializeComponent();
            languageProvider = Soltenor.Resolve<ILanguageProvider>();

            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
        }

        public string GetRegionName()
        {
            return RegionConstants.Detail;
        }

        protected override bool OnBackButtonPressed()
        {
            AppStartUp appStartUp = new AppStartUp();
            // Returning true marks the back press as handled, so the default back navigation does
            // not run and only the AppStart call takes effect.
            appStartUp.AppStart();

            return true;
        }
    }
}
