/*
 * Gives the app one set of device communication actions: email, SMS, phone dialing, opening a URL,
 * vibration, ringer state and an alert sound. Email, SMS, dialing, browser and vibration call
 * Xamarin.Essentials directly, and apart from the browser call they catch and log failures instead
 * of throwing. The alert sound, ringer state and attachment email go to an
 * IDeviceEssentialsService that is resolved from the Soltenor container on each use. EmailOrSMS
 * asks the user to choose on the current main page and then routes to EmailWithAttachments or SMS.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.DeviceCommunicationAgent
{
    public class DeviceCommunicationAgent : SOLTENORPluginClass, IDeviceCommunicationAgent
    {

        /// <summary>
        /// The constructor resolves this once, and every catch block logs through it, so a logger
        /// must be registered before this agent is built.
        /// </summary>
        private ILoggerService _logger;
        private ILanguageProvider _lang;


        public DeviceCommunicationAgent()
        {
            _logger = Soltenor.Resolve<ILoggerService>();
            _lang = Soltenor.ResolveFirst<ILanguageProvider>();
        }


        public void AlertNoise()
        {
            // Resolved per call rather than cached, so the current registration handles the sound.
            Soltenor.Resolve<IDeviceEssentialsService>().AlertNoise();
        }

        /// <summary>
        /// Each read resolves the service again and returns its current ringer mode.
        /// </summary>
        public DeviceRingerMode RingerStatus => Soltenor.Resolve<IDeviceEssentialsService>().RingerStatus;

        public async Task EmailAsync(string toAddress, string subject = "", string message = "", bool isHtml = false, bool hasAttachment = false, string path = "")
        {
            // A null address leaves the list empty instead of adding a null entry, so the message
            // is composed with no To recipients.
            List<String> recipients = new List<String>();
            if (toAddress != null)
            {
                recipients.Add(toAddress);
            }


            try
            {
                // Null subject or body fall back to empty strings. Failures are logged and
                // swallowed, so the returned task completes normally either way.
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = subject ?? string.Empty,
                    Body = message ?? string.Empty,
                    To = recipients
                });
                _logger.LogAndPrint(LogLevel.INFORMATION, "Email sent successfully");

            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
                _logger.LogAndPrint(LogLevel.ERROR, fbsEx.Message);
            }
            catch(Exception ex)
            {
                _logger.LogAndPrint(LogLevel.ERROR, ex.Message);
            }
        }

        public async Task EmailOrSMS(string toAddress, string phoneNumber, string subject = "", string message = "", bool isHtml = false, bool hasAttachment = false, List<string> paths = null)
        {
            var lang = Soltenor.Resolve<ILanguageProvider>();
            // The five labels are looked up by key so the sheet shows localized text, and the same
            // strings are compared against the reply below.
            var title = lang.GetText("SHARE_CHOICE_ALERT_TITLE");
            var msg = lang.GetText("SHARE_CHOICE_ALERT_MESSAGE");
            var sms = lang.GetText("SHARE_CHOICE_ALERT_SMS");
            var email = lang.GetText("SHARE_CHOICE_ALERT_EMAIL");
            var cancel = lang.GetText("SHARE_CHOICE_ALERT_CANCEL");

            // DisplayActionSheet returns the text of the tapped button. If the email label were
            // "Email" and the user tapped it, reply equals "Email" and the email branch runs.
            // Cancel matches neither branch, so nothing is sent. If both labels were the same
            // text, email would win.
            var reply = await Application.Current.MainPage.DisplayActionSheet(msg, cancel, null, email, sms);

            if (reply == email)
            {
                // An empty chooser text is passed, and the phone number is not used on this path.
                await EmailWithAttachments(paths, "", toAddress, subject, message);
            }
            else if (reply == sms)
            {
                await SMS(phoneNumber, message);
            }
        }

        public async Task EmailWithAttachments(List<string> filePaths, string clientChooserText, string toAddress = null, string subject = null, string message = null)
        {
            // All arguments are forwarded unchanged to the device service resolved at call time.
            Soltenor.Resolve<IDeviceEssentialsService>().EmailWithAttachments(filePaths, clientChooserText, toAddress, subject, message);
        }

        public async Task Open(string url)
        {
            // Unlike the other actions this has no try/catch, so any exception from the browser
            // launch reaches the caller.
            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        public async Task Phone(string phoneNumber)
        {
            try
            {
                PhoneDialer.Open(phoneNumber);
                // Logged once Open returns, which means the dialer was requested, not that a call
                // connected.
                _logger.LogAndPrint(LogLevel.INFORMATION, "Phone call initiated successfully");
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
                _logger.LogAndPrint(LogLevel.ERROR, anEx.Message);

            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
                _logger.LogAndPrint(LogLevel.ERROR, ex.Message);

            }
            catch (Exception ex)
            {
                // Other error has occurred.
                _logger.LogAndPrint(LogLevel.ERROR, ex.Message);

            }
        }


        public async Task SMS(string phoneNumber, string message = "")
        {
            try
            {
                // The single number is wrapped as the only recipient, and the success log follows
                // the composer returning.
                await Sms.ComposeAsync(new SmsMessage(message, new String[] { phoneNumber }));
                _logger.LogAndPrint(LogLevel.INFORMATION, "SMS sent successfully");

            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Sms is not supported on this device
                _logger.LogAndPrint(LogLevel.ERROR, fbsEx.Message);
            }
            catch (Exception ex)
            {
                _logger.LogAndPrint(LogLevel.ERROR, ex.Message);
            }
        }


        public void VibratePhone()
        {
            try
            {
                // The duration is fixed at one second, and failures are logged rather than thrown.
                Vibration.Vibrate(TimeSpan.FromSeconds(1));
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Vibrate is not supported on this device
                _logger.LogAndPrint(LogLevel.ERROR, fbsEx.Message);
            }
            catch (Exception ex)
            {
                _logger.LogAndPrint(LogLevel.ERROR, ex.Message);
            }
        }
    }
}
