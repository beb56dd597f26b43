/*
 * Page shown in the Detail region for the timer expiring stage; hardware and navigation-bar back
 * presses both lead to the bound view model's Previous step.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.RalvaRix
{
    public partial class TimerExpiringPage : SOLTENORContentPage, IRegionView
    {
        ILanguageProvider languageProvider;
        IResourceProxy resourceProxy;

        public TimerExpiringPage()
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

        /// <summary>
        /// Calls Previous on the view model bound to this page rather than on a new instance.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
         
            (this.BindingContext as TimerExpiringViewModel).Previous();

            // Returning true marks the press handled, so the default back navigation does not also
            // run.
            return true;

        }
    }
}
