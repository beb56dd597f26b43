/*
 * Code-behind for the first instruction page. It resolves the language and resource services,
 * takes over the back button, requests the device location each time it appears, and scrolls to
 * the end of its content when read more is clicked.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace SOLTENOR.Plugin.RalvaRix
{
    public partial class InstructionIntroPage : SOLTENORContentPage, IRegionView, INavigationRoot
    {
        private ILanguageProvider languageProvider;
        private IResourceProxy resourceProxy;

        public InstructionIntroPage()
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

        /// <summary>Back is the flow's: the controller returns to the dashboard from this first stage.</summary>
        protected override bool OnBackButtonPressed()
        {
            (BindingContext as InstructionIntroViewModel).Previous();
            // True stops the default back navigation, leaving Previous as the only effect.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Geolocation.GetLocationAsync();
        }

        private async void ReadMoreClicked(object sender, EventArgs args)
        {
            // Posts to the UI thread, waits 100 ms, then animates the scroll view until the end of
            // MainGrid is in view.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                await Scrollview.ScrollToAsync(MainGrid, ScrollToPosition.End, true);
            });
        }

    }
}
