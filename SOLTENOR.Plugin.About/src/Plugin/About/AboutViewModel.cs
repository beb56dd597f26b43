/*
 * View model for the About page. The constructor resolves its services once and wires four
 * commands to handlers. The email and phone handlers show a localized confirmation with the target
 * formatted into the message, and they act and log only when the user confirms. Web links open
 * with no prompt. Reset clears the stored email through IEmailEntry. The text properties build
 * localized labels each time they are read.
 */
using System;
using System.Windows.Input;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.About
{
    public class AboutViewModel : MvvmCross.Core.ViewModels.MvxViewModel
    {
        IDeviceCommunicationAgent _agent;
        IBuildInformation _buildInformation;
        IDeviceInformation _deviceInformation;
        IPermissionsService _permissions;
        ILanguageProvider langProvider;
        ILoggerService _logger;
        public AboutViewModel()
        {
            langProvider = Soltenor.Resolve<ILanguageProvider>();
            _agent = Soltenor.ResolveFirst<IDeviceCommunicationAgent>();
            _buildInformation = Soltenor.ResolveFirst<IBuildInformation>();
            _deviceInformation = Soltenor.ResolveFirst<IDeviceInformation>();
            _permissions = Soltenor.Resolve<IPermissionsService>();
            _logger = Soltenor.Resolve<ILoggerService>();

            EmailCommand = new Command<string>(EmailAction);
            PhoneCommand = new Command<string>(PhoneAction);
            WebLinkCommand = new Command<string>(WebLinkCommandAction);
            ResetStoredEmailCommand = new Command(ResetStoredEmailCommandAction);
        }

        public IBuildInformation BuildInformation
        {
            get { return _buildInformation; }
        }

        public IDeviceInformation DeviceInformation
        {
            get { return _deviceInformation; }
        }

        public ICommand ResetStoredEmailCommand
        {
            get;
            set;
        }

        /// <summary>
        /// IEmailEntry is resolved at each call rather than in the constructor, so it must be
        /// registered by the time the command runs.
        /// </summary>
        public async void ResetStoredEmailCommandAction()
        {
            _logger.Log(LogLevel.Info, "AboutPage: Stored Email Reset");
            Soltenor.ResolveFirst<IEmailEntry>().ResetStoredEmail();
        }

        public ICommand EmailCommand { get; set; }
        public async void EmailAction(string emailAddress)
        {
            string emailAlertTitle = langProvider.GetText("ABOUT_PAGE_EMAIL_ALERT_TITLE");
            string emailAlertMessage = langProvider.GetText("ABOUT_PAGE_EMAIL_ALERT_MESSAGE");
            string emailAlertConfirm = langProvider.GetText("ABOUT_PAGE_EMAIL_ALERT_CONFIRM");
            string emailAlertCancel = langProvider.GetText("ABOUT_PAGE_EMAIL_ALERT_CANCEL");

            // The message resource is a format string whose {0} receives the address; DisplayAlert
            // yields true only for the confirm button.
            if (await SOLTENORApplicationCore.Application.MainPage.DisplayAlert(emailAlertTitle, String.Format(emailAlertMessage, emailAddress), emailAlertConfirm, emailAlertCancel))
            {
                // Only the address is supplied; the other arguments are empty strings and false.
                _agent.EmailAsync(emailAddress, "", "", false, false, "");
                _logger.Log(LogLevel.Info, "AboutPage: Email Client Opened");
            }
        }

        public ICommand PhoneCommand { get; set; }
        public async void PhoneAction(string phoneNumber)
        {
            string phoneAlertTitle = langProvider.GetText("ABOUT_PAGE_PHONE_ALERT_TITLE");
            string phoneAlertMessage = langProvider.GetText("ABOUT_PAGE_PHONE_ALERT_MESSAGE");
            string phoneAlertConfirm = langProvider.GetText("ABOUT_PAGE_PHONE_ALERT_CONFIRM");
            string phoneAlertCancel = langProvider.GetText("ABOUT_PAGE_PHONE_ALERT_CANCEL");

            // With a message of "Call {0}?" and the number 12345, the alert reads "Call 12345?";
            // cancel yields false and the agent is not called.
            if (await SOLTENORApplicationCore.Application.MainPage.DisplayAlert(phoneAlertTitle, String.Format(phoneAlertMessage, phoneNumber), phoneAlertConfirm, phoneAlertCancel))
            {
                _agent.Phone(phoneNumber);
                _logger.Log(LogLevel.Info, "AboutPage: Phone App Opened");
            }
        }
        public ICommand WebLinkCommand { get; set; }
        public async void WebLinkCommandAction(string url)
        {
            // Unlike email and phone, the link opens with no confirmation prompt.
            _agent.Open(url);
            _logger.Log(LogLevel.Info, "AboutPage: Web Page Opened");
        }

        public void OpenAtEntryPoint()
        {
            ShowViewModel<AboutViewModel>();
        }

        public string VersionText
        {
            get
            {
                // This joins the localized label, a colon and the build version; for example,
                // "Version" and a VersionId of 2.1 give "Version: 2.1".
                return langProvider.GetText("ABOUT_PAGE_VERSION_TEXT") + ": " + BuildInformation.VersionId;
            }
        }

        public string WebLinkText
        {
            get
            {
                // These labels are recomputed on every get, but no change is raised, so new text
                // appears only when the binding reads again.
                return langProvider.GetText("ABOUT_PAGE_WEB_LINK_TEXT");
            }
        }

        public string LicenseInformationText
        {
            get
            {
                return langProvider.GetText("ABOUT_PAGE_LICENSE_INFORMATION");
            }
        }
    }
}
