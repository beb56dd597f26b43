/*
 * Page shown in the Detail region for the reader instructions stage; hardware and navigation-bar
 * back presses both send the flow to the stage's Previous step instead of popping the page.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.RalvaRix
{
    public partial class ReaderInstructionsPage : SOLTENORContentPage, IRegionView
    {
        ILanguageProvider languageProvider;
        IResourceProxy resourceProxy;

        public ReaderInstructionsPage()
        {
            InitializeComponent();
            languageProvider = Soltenor.Resolve<ILanguageProvider>();
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            EnableBackButtonOverride = true;
            // The navigation-bar back button runs the same handler as the hardware one.
            CustomBackButtonAction = () =>
            {
                OnBackButtonPressed();
            };
        }

        public string GetRegionName()
        {
            return "Detail";
        }

        protected override bool OnBackButtonPressed()
        {
            // A new view model is enough because its message id and model are static and hold the
            // current stage's values; returning true marks the press handled.
            new ReaderInstructionsViewModel().Previous();
            return true;
        }
    }
}
