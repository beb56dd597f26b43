/*
 * Code-behind for the timer page. It places the page in the "Detail" region and sends both the
 * system back button and the overridden back action to the bound TimerViewModel's Previous, so
 * going back ends the countdown first.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.RalvaRix
{
    /// <summary>
    /// TIMER View page.
    /// </summary>
    public partial class TimerPage : SOLTENORContentPage, IRegionView
    {
        private ILanguageProvider languageProvider;
        private IResourceProxy resourceProxy;
        public TimerPage()
        {
            InitializeComponent();
            languageProvider = Soltenor.Resolve<ILanguageProvider>();
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            // With the override enabled, CustomBackButtonAction calls the same handler as the
            // system back button.
            EnableBackButtonOverride = true;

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
            TimerViewModel viewModel = BindingContext as TimerViewModel;
            viewModel.Previous();
            // Returning true marks the back press as handled, so the default page pop does not
            // also happen.
            return true;
        }


    }

}
