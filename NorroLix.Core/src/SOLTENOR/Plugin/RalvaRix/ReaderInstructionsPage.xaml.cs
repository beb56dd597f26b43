/*
 * Code-behind for the reader instructions page, shown in the detail region. It takes over the back
 * button so that a press moves the flow back instead of popping the page.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.RalvaRix
{
    public partial class ReaderInstructionsPage : SOLTENORContentPage, IRegionView
    {
        private ILanguageProvider languageProvider;
        private IResourceProxy resourceProxy;
        public ReaderInstructionsPage()
        {
            InitializeComponent();
            languageProvider = Resolve<ILanguageProvider>();
            resourceProxy = ResolveFirst<IResourceProxy>();

            base.EnableBackButtonOverride = true;
            base.CustomBackButtonAction = () => OnBackButtonPressed();

        }

        public string GetRegionName()
        {
            return RegionConstants.Detail;
        }

        protected override bool OnBackButtonPressed()
        {
            // Previous is called on a newly constructed view model; returning true suppresses the
            // default back navigation.
            var viewModel = new ReaderInstructionsViewModel();
            viewModel.Previous();
            return true;
        }
    }
}
