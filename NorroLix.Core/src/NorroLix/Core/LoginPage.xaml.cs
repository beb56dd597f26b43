/*
 * Login screen code-behind that places itself in the detail region, swallows the hardware back
 * button and forwards the login tap to the bound LoginViewModel's LoginCommand. The sign-up and
 * forgot-password buttons open browser links read from resource keys. The Hauto button hands
 * control back to the wrapper with a not-linked status. Each time the page appears, it shows an
 * error alert for any opening status other than success, then loads the remembered username.
 */
using SOLTENOR.Plugin.Login.Standard;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorroLix.Core
{
    /// <summary>
    /// Default Login Page
    /// </summary>
    public partial class LoginPage : ContentPage, IRegionView, IModalPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fixed Regional Injection
        /// </summary>
        /// <returns>Region Name</returns>
        public string GetRegionName()
        {
            return RegionConstants.Detail; // Main
        }

        /// <summary>
        /// Ignore Hardware Back Button
        /// </summary>
        /// <returns>True</returns>
        protected override bool OnBackButtonPressed()
        {
            // Do Nothing
            return true;
        }

        /// <summary>
        /// Sign Up Button Handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Parameter</param>
        private async void SignUp_Clicked(object sender, EventArgs e)
        {
            // The URL is read from the first resolved resource proxy under this key, and
            // Browser.OpenAsync launches it outside the app.
            await Browser.OpenAsync(Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("LoginPageSignUpURL"));
        }

        /// <summary>
        /// Forgot Password Button Handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Parameter</param>
        private async void Forgot_Clicked(object sender, EventArgs e)
        {
            await Browser.OpenAsync(Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("LoginPageForgotPasswordURL"));
        }

        async void Handle_Login_Clicked(System.Object sender, System.EventArgs e)
        {
            var viewModel = (BindingContext as LoginViewModel);
            var command = viewModel.LoginCommand;
            // Null is passed as the command parameter, so the command must work from the view
            // model's own bound values.
            command.Execute(null);
        }

        async void Handle_Hauto_Clicked(System.Object sender, System.EventArgs e)
        {
            // Only iOS and Android reach OpenHauto; on any other platform the tap does nothing.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    await OpenHauto();
                    break;
                case Device.Android:
                    await OpenHauto();
                    break;
            }
        }

        async Task OpenHauto()
        {
            var wrapperService = Soltenor.Resolve<IThirdPartyPlatformService>();
            // Null is passed in place of a parameter collection.
            wrapperService.ReturnToWrapper(AuthenticationStatus.nhsfi_notlinkedtoaccount, null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = (BindingContext as LoginViewModel);

            // OpeningStatus is read from the LoginViewModel type, not the instance, so it is
            // shared state set before this page appears; every value other than success raises the
            // alert.
            switch (LoginViewModel.OpeningStatus)
            {
                case AuthenticationStatus.success:
                    break;
                default:
                    viewModel.ShowErrorAlert(LoginViewModel.OpeningStatus);
                    break;
            }
            // Runs after the status check whatever the status was.
            viewModel.LoadRememberedUsername();
        }
    }
}
