/*
 * Code-behind for the questions intro page, which reports itself in the "Detail" region and
 * replaces default back navigation with a call to QuestionsIntroViewModel.Previous.
 */
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.RalvaRix
{
    public partial class QuestionsIntroPage : SOLTENORContentPage, IRegionView
    {
        private ILanguageProvider languageProvider;
        private IResourceProxy resourceProxy;
        public QuestionsIntroPage()
        {
            InitializeComponent();
            languageProvider = Soltenor.Resolve<ILanguageProvider>();
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            EnableBackButtonOverride = true;
            // Sends the custom back action through the same override as the platform back button.
            CustomBackButtonAction = () => this.OnBackButtonPressed();
        }

        public string GetRegionName() => "Detail";

        protected override bool OnBackButtonPressed()
        {
            (BindingContext as QuestionsIntroViewModel).Previous();
            // True tells Xamarin.Forms the back press is handled, so the page is not popped; the
            // cast expects a QuestionsIntroViewModel binding context.
            return true;
        }
    }
}
