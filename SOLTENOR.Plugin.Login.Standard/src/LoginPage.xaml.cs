/*
 * The login screen's view. It places itself in the "Detail" region. Each time it appears, it
 * styles the busy-indicator button and wires it to the view model's LoginCommand, shows any
 * pending authentication error, and restores a remembered username.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.Login.Standard
{
    public partial class LoginPage : ContentPage, IModalPage, IRegionView
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Styling and the command are reapplied on every appearance, not once at construction.
            SOLTENORCustomButton button = ButtonWithBusyIndicator.GetButton(ButtonWithBusy);
            button.BackgroundColor = Xamarin.Forms.Color.Blue;
            button.CornerRadius = 10;
            button.TextColor = Xamarin.Forms.Color.White;
            // Requires BindingContext to be a LoginViewModel; any other context makes this cast
            // yield null.
            button.Command = (BindingContext as LoginViewModel).LoginCommand;


            LoginViewModel viewModel = BindingContext as LoginViewModel;
            // OpeningStatus is static and set by ShowLoginPage before navigation, so it reflects
            // the status the page was opened with.
            AuthenticationStatus openingStatus = LoginViewModel.OpeningStatus;
            if (openingStatus != AuthenticationStatus.None)
            {
                viewModel.ShowErrorAlert(openingStatus);
            }

            viewModel.LoadRememberedUsername();
        }
    }
}
