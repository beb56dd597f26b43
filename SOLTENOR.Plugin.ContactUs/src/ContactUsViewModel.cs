/*
 * Backs the contact screen with translated texts and two commands. One command opens a web link
 * through the device communication agent. The other asks the user to confirm in an alert before
 * opening the email client for the given address. Each text property looks up its key on every
 * read rather than caching it.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.ContactUs
{
    public class ContactUsViewModel : MvxViewModel
    {
        private readonly ILanguageProvider langProvider;
        private readonly ILoggerService _logger;
        private readonly IDeviceCommunicationAgent _agent;

        public ContactUsViewModel()
        {
            langProvider = Soltenor.Resolve<ILanguageProvider>();
            _logger = Soltenor.Resolve<ILoggerService>();
            _agent = Soltenor.ResolveFirst<IDeviceCommunicationAgent>();

            // Both commands receive their target, the URL or the email address, as the string
            // command parameter.
            ContactWebLinkCommand = new Command<string>(ContactWebLinkCommandAction);
            ContactEmailCommand = new Command<string>(ContactEmailAction);
        }

        public string PageTitle => langProvider.GetText("CONTACT_US_PAGE_TITLE");
        public string PageAddress => langProvider.GetText("CONTACT_US_APP_ADDRESS");
        public string PageSiteText => langProvider.GetText("CONTACT_US_APP_WEBSITE_TEXT");
        public string PageEmailText => langProvider.GetText("CONTACT_US_APP_EMAIL_TEXT");
        public string PageEmailButton => langProvider.GetText("CONTACT_US_APP_EMAIL_BUTTON");
        public string PageSiteButton => langProvider.GetText("CONTACT_US_APP_WEBSITE_BUTTON");

        public ICommand ContactWebLinkCommand { get; set; }

        /// <summary>
        /// The URL is passed to the agent as given, and a debug entry is logged afterwards.
        /// </summary>
        public async void ContactWebLinkCommandAction(string url)
        {
            _agent.Open(url);
            _logger.Log(LogLevel.Debug, "AboutPage: Web Page Opened");
        }

        public ICommand ContactEmailCommand { get; set; }

        /// <summary>
        /// Four texts are looked up on each call. They are the alert title, the message, the
        /// confirm label and the cancel label.
        /// </summary>
        public async void ContactEmailAction(string emailAddress)
        {
            var emailAlertTitle = langProvider.GetText("CONTACT_US_EMAIL_ALERT_TITLE");
            var emailAlertMessage = langProvider.GetText("CONTACT_US_EMAIL_ALERT_MESSAGE");
            var emailAlertConfirm = langProvider.GetText("CONTACT_US_EMAIL_ALERT_CONFIRM");
            var emailAlertCancel = langProvider.GetText("CONTACT_US_EMAIL_ALERT_CANCEL");

            // The address is inserted through string.Format, so the translated message can place
            // it with {0}.
            bool checkDialog = await SOLTENORApplicationCore.Application.MainPage.DisplayAlert(emailAlertTitle, string.Format(emailAlertMessage, emailAddress), emailAlertConfirm, emailAlertCancel);
            // DisplayAlert returns true only for the confirm button. Cancelling opens no mail
            // client and logs nothing.
            if (checkDialog)
            {
                // Opens the mail client for the address with empty subject and body. The call is
                // not awaited.
                _agent.EmailAsync(emailAddress, "", "", false, false, "");
                _logger.Log(LogLevel.Debug, "AboutPage: Email Client Opened");
            }
        }
    }
}
