/*
 * Code-behind for the instruction intro page, which reports itself in the "Detail" region and
 * sends back presses to the view model's Previous instead of the default back navigation.
 */
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.RalvaRix
{
    public partial class InstructionIntroPage : SOLTENORContentPage, IRegionView, INavigationRoot
    {
        private ILanguageProvider languageProvider;
        private IResourceProxy resourceProxy;
        public InstructionIntroPage()
        {
            try {
                InitializeComponent();
                languageProvider = Soltenor.Resolve<ILanguageProvider>();
                resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

                EnableBackButtonOverride = true;
                // Routes the custom back action through OnBackButtonPressed, so the custom action
                // and the platform back button share one handler.
                CustomBackButtonAction = () => this.OnBackButtonPressed();
            }
            catch (Exception) {}
        }

        public string GetRegionName() => "Detail";

        protected override bool OnBackButtonPressed()
        {
            (BindingContext as InstructionIntroViewModel).Previous();
            // Returning true marks the press as handled, so Xamarin.Forms does not pop the page;
            // the cast expects an InstructionIntroViewModel binding context.
            return true;
        }
    }
}
