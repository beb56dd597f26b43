/*
 * View model for the login screen. LoginCommand authenticates the entered credentials and shows a
 * localized alert for error statuses. On success it may require camera permission, then saves or
 * clears the remembered username, starts the selected dashboard and closes itself. ShowLoginPage
 * stores the dashboard and opening status in static fields before navigating, so the instance
 * created by navigation and the LoginPage can read them. After closing, an optional camera check
 * runs the scanner: failure kills the session and returns to login, while success may lead to the
 * EULA. LoginPageLanguageStrings supplies localized labels for binding.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.Login.Standard
{
    public class LoginViewModel : MvxViewModel, IUserLoginPage
    {
        /// <summary>
        /// A public field rather than a property; LoginPage assigns it to the button directly
        /// instead of binding to it.
        /// </summary>
        public MvxAsyncCommand LoginCommand;
        public MvxAsyncCommand<string> OpenBrowserCommand { get; set; }
        /// <summary>
        /// Static so the value set by ShowLoginPage on one instance is available to the instance
        /// that navigation creates; FinishPage starts it.
        /// </summary>
        private static IBasicDashboardStart DashboardStart;
        private ILanguageProvider languageProvider;
        private const string REMEMBER_USERNAME_SET_KEY = "REMEMBER_USERNAME_SET_KEY";
        private const string REMEMBER_USERNAME_KEY = "REMEMBER_USERNAME_KEY";
        /// <summary>
        /// Read by LoginPage.OnAppearing; None means no alert is shown when the page opens.
        /// </summary>
        public static AuthenticationStatus OpeningStatus;
        /// <summary>
        /// Kept in a field so the message handler can unsubscribe itself using the token.
        /// </summary>
        private SOLTENORSubscriptionToken _cameraCheckFinishedToken;

        public LoginViewModel()
        {
            languageProvider = Soltenor.ResolveFirst<ILanguageProvider>();
            LoginCommand = new MvxAsyncCommand
            (
                async () =>
                {
                    await LoginCommandAction();
                }
            );

            OpenBrowserCommand = new MvxAsyncCommand<string>(async (arg) => { await OpenBrowserCommandAction(arg); });
        }

        #region IUserLoginPage implementation
        public void ShowLoginPage(IBasicDashboardStart selectedDashboard, AuthenticationStatus status)
        {
            // Both values must be set before ShowViewModel, since the new page reads them when it
            // appears.
            DashboardStart = selectedDashboard;
            OpeningStatus = status;

            ShowViewModel<LoginViewModel>();
        }
        #endregion  IUserLoginPage

        #region Strings
        private LoginPageLanguageStrings _strings;
        /// <summary>
        /// Created lazily on first access, then reused for every later binding.
        /// </summary>
        public LoginPageLanguageStrings Strings
        {
            get
            {
                if (_strings == null)
                {
                    _strings = new LoginPageLanguageStrings();
                }

                return _strings;
            }
        }
        #endregion

        #region LoginBusy
        private bool _loginBusy;
        public bool LoginBusy
        {
            get
            {
                return _loginBusy;
            }

            set
            {
                _loginBusy = value;
                // FieldsEnabled is derived from LoginBusy, so both notifications are raised to
                // keep the input fields in step.
                RaisePropertyChanged(nameof(LoginBusy));
                RaisePropertyChanged(nameof(FieldsEnabled));
            }
        }

        public bool FieldsEnabled => !LoginBusy;
        #endregion LoginBusy

        #region Username
        private string _username { get; set; }
        public string Username
        {
            get
            {
                return _username;
            }

            set
            {
                _username = value;
                RaisePropertyChanged(nameof(Username));
            }
        }
        #endregion username

        #region Password
        private string _password { get; set; }
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }
        #endregion

        #region RememberUsername
        private bool _rememberUsername { get; set; }
        public bool RememberUsername
        {
            get
            {
                return _rememberUsername;
            }

            set
            {
                _rememberUsername = value;
                RaisePropertyChanged(nameof(RememberUsername));
            }
        }
        #endregion

        #region LoginCommand
        private async Task LoginCommandAction()
        {
            LoginBusy = true;

            // Overwritten on both the success and the exception path, so this initial value never
            // reaches the check below.
            AuthenticationStatus status = AuthenticationStatus.ConnectionProblem;

            try
            {
                status = await Soltenor.ResolveFirst<IAuthentication>().Authenticate(Username, Password);
            }
            catch (Exception)
            {
                // Allow the app to feel like its doing something
                await Task.Delay(400);
                // Any exception from Authenticate is reported as MissingParameter rather than
                // rethrown.
                status = AuthenticationStatus.MissingParameter;
            }


            // Check for error status
            if (status >= AuthenticationStatus.Unauthorised)
            {
                // This relies on the enum's order: every status at or after Unauthorised counts as
                // an error. The password is cleared and the page stays open.
                LoginBusy = false;
                Password = "";
                await ShowErrorAlert(status);
            }
            else
            {
                // Check for startup camera check
                if (Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("CameraCheckStartupRequired"))
                {
                    // Make sure we have camera permission
                    IPermissionsService permissions = Soltenor.Resolve<IPermissionsService>();
                    // Without permission the login stops here and the user must press login again
                    // after granting it. The remembered username is not updated in that case.
                    if (!permissions.HasCameraPermission)
                    {
                        LoginBusy = false;

                        string title = languageProvider.GetText("STARTUP_CAMERA_CHECK_PERMISSIONS_TITLE");
                        string message = languageProvider.GetText("STARTUP_CAMERA_CHECK_PERMISSIONS_MESSAGE");
                        string button = languageProvider.GetText("STARTUP_CAMERA_CHECK_PERMISSIONS_BUTTON");
                        await Application.Current.MainPage.DisplayAlert(title, message, button);

                        permissions.RequestCameraPermission();
                        return;
                    }
                }

                // The username is saved only after a successful login, and before the page closes.
                HandleRememberUsername();
                FinishPage();
            }
        }

        /// <summary>
        /// When RememberUsername is true, both the flag and the username are stored. Otherwise the
        /// flag is set false and the stored username is removed.
        /// </summary>
        private void HandleRememberUsername()
        {
            if (RememberUsername)
            {
                // Update preferences
                Preferences.Set(REMEMBER_USERNAME_SET_KEY, RememberUsername);
                Preferences.Set(REMEMBER_USERNAME_KEY, Username);
            }
            else
            {
                Preferences.Set(REMEMBER_USERNAME_SET_KEY, false);
                Preferences.Remove(REMEMBER_USERNAME_KEY);
            }
        }
        #endregion

        /// <summary>
        /// A username is restored only when the flag is true and the stored name is non-empty;
        /// otherwise the fields keep their current values.
        /// </summary>
        public void LoadRememberedUsername()
        {
            if (Preferences.Get(REMEMBER_USERNAME_SET_KEY, false))
            {
                string username = Preferences.Get(REMEMBER_USERNAME_KEY, string.Empty);
                if (username != string.Empty)
                {
                    RememberUsername = true;
                    Username = username;
                }
            }
        }

        #region Completion of Page
        /// <summary>
        /// The dashboard starts and the page closes before the camera check runs. The EULA is
        /// offered only when that check succeeds or is not required.
        /// </summary>
        private async void FinishPage()
        {
            DashboardStart?.Start();
            LoginBusy = false;
            Close(this);

            if (await CameraCheck())
            {
                if (Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("EulaEnabled"))
                {
                    EULACheck();
                }
            }
        }

        /// <summary>
        /// Shows the EULA when an IEula implementation resolves, returning whether one was shown.
        /// </summary>
        private bool EULACheck()
        {
            IEula eula = Soltenor.ResolveFirst<IEula>();
            if (eula != null)
            {
                eula.ShowEula(true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true at once when the resource flag says no startup camera check is needed.
        /// </summary>
        private async Task<bool> CameraCheck()
        {
            if (!Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("CameraCheckStartupRequired"))
            {
                return true;
            }

            // Show alert warning ready for Camera check
            ILanguageProvider lang = Soltenor.ResolveFirst<ILanguageProvider>();
            string title = lang.GetText("STARTUP_CAMERA_CHECK_ALERT_TITLE");
            string message = lang.GetText("STARTUP_CAMERA_CHECK_ALERT_MESSAGE");
            string confirm = lang.GetText("STARTUP_CAMERA_CHECK_ALERT_CONFIRM");
            await Application.Current.MainPage.DisplayAlert(title, message, confirm);

            // Run scanner
            bool hasScannerRun = false;
            INDXMessenger messenger = Soltenor.Resolve<INDXMessenger>();
            // hasScannerRun is set true before the scan starts, so any
            // SOLTENORResultDisplayedMessage received while RunScanner is running counts as a
            // failure, and the handler removes itself.
            _cameraCheckFinishedToken = messenger.Subscribe<SOLTENORResultDisplayedMessage>(async (obj) =>
            {
                if (hasScannerRun)
                {
                    CameraCheckFailed();
                    messenger.Unsubscribe<SOLTENORResultDisplayedMessage>(_cameraCheckFinishedToken);
                    _cameraCheckFinishedToken = null;
                }
            });

            hasScannerRun = true;

            bool outcome = await Soltenor.ResolveFirst<ICameraCheck>().RunScanner();
            // The handler is unsubscribed before publishing, so this method's own message does not
            // trigger the failure handler.
            messenger.Unsubscribe<SOLTENORResultDisplayedMessage>(_cameraCheckFinishedToken);
            _cameraCheckFinishedToken = null;
            messenger.Publish(new SOLTENORResultDisplayedMessage(this));

            if (outcome)
            {
                // On success, the current session is marked as having passed the camera check.
                Soltenor.ResolveFirst<IAuthentication>().CurrentSession.CameraCheckPerformed = true;
            }
            else
            {
                CameraCheckFailed();
            }

            return outcome;
        }

        /// <summary>
        /// Ends the session, navigates to a new login page and shows the PermissionsError alert
        /// there.
        /// </summary>
        private void CameraCheckFailed()
        {
            // Kill the current session
            Soltenor.ResolveFirst<IAuthentication>().KillSession();

            // Return to Login page
            ShowViewModel<LoginViewModel>();
            ShowErrorAlert(AuthenticationStatus.PermissionsError);
        }
        #endregion

        private async Task OpenBrowserCommandAction(string url)
        {
            await Browser.OpenAsync(url);
        }

        #region ShowErrorAlert
        /// <summary>
        /// Alert keys are built from the enum name: for example, Unauthorised gives
        /// "Unauthorised_TITLE" and "Unauthorised_MESSAGE". The message text is formatted with the
        /// status's numeric value as its {0} argument.
        /// </summary>
        public async Task ShowErrorAlert(AuthenticationStatus status)
        {
            string titleKey = status.ToString() + "_TITLE";
            string messageKey = status.ToString() + "_MESSAGE";
            string titleText = languageProvider.GetText(titleKey);
            string formattedMessage = string.Format(languageProvider.GetText(messageKey), (int)status);
            string infoTitle = languageProvider.GetText(messageKey);
            string infoButton = languageProvider.GetText("AUTHENTICATION_STATUS_ALERT_CONFIRM");

            await Application.Current.MainPage.DisplayAlert(titleText, formattedMessage, infoButton);
        }
        #endregion
    }

    /// <summary>
    /// Localized labels for the login page. Each getter calls GetText on every access, so nothing
    /// is cached here.
    /// </summary>
    public class LoginPageLanguageStrings
    {
        private ILanguageProvider languageProvider;

        public LoginPageLanguageStrings()
        {
            languageProvider = Soltenor.ResolveFirst<ILanguageProvider>();
        }

        public string FrameTitle => languageProvider.GetText("LOGIN_PAGE_FRAME_TITLE");

        public string UsernameTitle => languageProvider.GetText("LOGIN_PAGE_USERNAME_TITLE");

        public string PasswordTitle => languageProvider.GetText("LOGIN_PAGE_PASSWORD_TITLE");

        public string RememberPasswordTitle => languageProvider.GetText("LOGIN_PAGE_REMEMBER_PASSWORD_TITLE");

        public string LoginButtonText => languageProvider.GetText("LOGIN_PAGE_LOGIN_BUTTON_TEXT");

        public string ForgottenPasswordButtonText => languageProvider.GetText("LOGIN_PAGE_FORGOTTEN_PASSWORD_BUTTON_TEXT");

        public string CreateAccountButtonText => languageProvider.GetText("LOGIN_PAGE_CREATE_ACCOUNT_BUTTON_TEXT");
    }
}
