/*
 * Backs a page that shows a fixed agreement text with accept and decline buttons. Its texts come
 * from the language provider and are cached on first read. Accepting turns on a loading overlay,
 * posts a small object marking acceptance to an endpoint taken from resources, and closes the page
 * unless the reply contains "error". Declining asks for confirmation in an alert and closes the
 * page only when the user picks the reject button. Nothing in this file writes to the key store,
 * so acceptance here is reported only to the server.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.Eula
{
    public class StaticEulaViewModel : MvxViewModel
    {
        private ILanguageProvider lang;
        private IResourceProxy resource;
		private IRemoteStorage remote;

		#region Ploperties
		private string _eulaTitle;
        public string EulaTitle
        {
            get
            {
                // These texts are looked up once and cached. A language change while the page is
                // open won't refresh them.
                return this._eulaTitle ?? (this._eulaTitle = this.lang.GetText("STATIC_EULA_PAGE_TITLE"));
            }
        }

        private string _eulaBody;
        public string EulaBody
        {
            get
            {
                return this._eulaBody ?? (this._eulaBody = this.lang.GetText("STATIC_EULA_PAGE_BODY"));
            }
        }

        private string _accpetButtonText;
        public string AcceptButtonText
        {
            get
            {
                return this._accpetButtonText ?? (this._accpetButtonText = this.lang.GetText("STATIC_EULA_PAGE_ACCEPT_BUTTON"));
            }
        }

        private string _declineButtonText;
        public string DeclineButtonText
        {
            get
            {
                return this._declineButtonText ?? (this._declineButtonText = this.lang.GetText("STATIC_EULA_PAGE_DECLINE_BUTTON"));
            }
        }

        private string _loadingOverlayText;
        public string LoadingOverlayText
        {
            get
            {
                return this._loadingOverlayText ?? (this._loadingOverlayText = this.lang.GetText("LOADING_OVERLAY_TEXT"));
            }
        }

        private bool _isLoading;
        /// <summary>
        /// The setter raises a change notification so a view bound to this flag can show or hide
        /// the loading overlay; the accept action sets it only through the main thread.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged(() => IsLoading); }
        }

        private IMvxCommand _acceptCommand;
        /// <summary>
        /// The command is built on first read and then reused, so every binding gets the same
        /// instance wrapping the accept action.
        /// </summary>
        public IMvxCommand AcceptCommand
        {
            get
            {
                return this._acceptCommand ?? (this._acceptCommand = new MvxAsyncCommand(AcceptActon));
            }
        }
        #endregion Ploperties


        #region constructors
        /// <summary>
        /// The three services are resolved once, when the model is created, so they must already be
        /// registered with the framework by then.
        /// </summary>
        public StaticEulaViewModel()
        {
            this.lang = Soltenor.Resolve<ILanguageProvider>();
            this.resource = Soltenor.ResolveFirst<IResourceProxy>();
            this.remote = Soltenor.ResolveFirst<IRemoteStorage>();
        }
        #endregion constructors

        #region commands
        private async Task AcceptActon()
        {
            //// Show overlay!
            Device.BeginInvokeOnMainThread(() =>
            {
                this.IsLoading = true;
            });
            

            // The flag is a string, so it is sent as the text form of true, "True", rather than as
            // a boolean.
            var data = new EulaAceptedObject()
            {
                EulaAccepted = true.ToString()
            };

            // The full address is plain string concatenation, so the base resource must end with a
            // separator or the endpoint must start with one; a missing base leaves the endpoint
            // alone as the address.
            var baseUri = resource.GetResource("API-Base", string.Empty);
            var endpoint = resource.GetResource("StaticEulaUserAcceptedEndpoint", string.Empty);

            // With no endpoint nothing is posted; the overlay is cleared and the page closes.
            if (endpoint.Equals(String.Empty))
            {
                Soltenor.Resolve<ILoggerService>().Print("Accepted EULA - Task Skipped. No endpoint defined.");
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.IsLoading = false;
                });
                this.Close(this);
            }
            else
            {
                var fullUri = baseUri + endpoint;

                // The reply is judged only by the substring test below, so any reply text
                // containing "error" counts as a failure, whatever else it holds.
                var response = await this.remote.CreateWithResponse<EulaAceptedObject>(data, fullUri);

                // The overlay is cleared as soon as the server replies, before the result is
                // checked.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.IsLoading = false;
                });

                // Any reply containing "error" keeps the page open and shows an alert so the user
                // can try again.
                if (response.Contains("error"))
                {
                    var alertTitle = this.lang.GetText("STATIC_EULA_ACCEPTANCE_ERROR_ALERT_TITLE");
                    var alertMessage = this.lang.GetText("STATIC_EULA_ACCEPTANCE_ERROR_ALERT_MESSAGE");
                    var confirmAlert = this.lang.GetText("STATIC_EULA_ACCEPTANCE_ERROR_ALERT_CONFIRM");

                    await Application.Current.MainPage.DisplayAlert(alertTitle, alertMessage, confirmAlert);
                }
                else
                {
                    this.Close(this);
                }
            }
        }

		private IMvxCommand _declineCommand;
		public IMvxCommand DeclineCommand
        {
            get
            {
                return this._declineCommand ?? (this._declineCommand = new MvxAsyncCommand(DeclineActon));
            }
        }

        /// <summary>
        /// Declining records nothing anywhere; it only closes the page, and only after the user
        /// confirms the rejection in a second alert.
        /// </summary>
        private async Task DeclineActon()
        {
            var alertTitle = lang.GetText("STATIC_EULA_DECLINE_ALERT_TITLE");
            var alertMessage = lang.GetText("STATIC_EULA_DECLINE_ALERT_MESSAGE");
            var continueButton = lang.GetText("STATIC_EULA_DECLINE_ALERT_CONTINUE_BUTTON");
            var rejectButton = lang.GetText("STATIC_EULA_DECLINE_ALERT_REJECT_BUTTON");

            // DisplayAlert returns true for the first button (continue). Only the reject button
            // closes the page.
            var answer = await Application.Current.MainPage.DisplayAlert(alertTitle, alertMessage, continueButton, rejectButton);

            // Choosing continue, the first button, returns true and leaves the page open so the
            // user can still accept.
            if (!answer)
            {
                this.Close(this);
            }
        }
        #endregion commands
        #region data transfer
        /// <summary>
        /// Only the accept action builds this object, with its single property set to "True" before
        /// it is posted.
        /// </summary>
        class EulaAceptedObject
        {
            public string EulaAccepted { get; set; }
        }
        #endregion data transfer

    }
}
