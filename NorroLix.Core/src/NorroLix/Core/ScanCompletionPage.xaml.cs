/*
 * Final scan page that shows language text, stored with escape sequences, as unescaped body text
 * and replaces back navigation. In a third-party wrapper session, going back asks for confirmation
 * and may return control to the third party with an exited status. Outside such a session, going
 * back runs the app startup flow again.
 */
using System;

using Xamarin.Forms;

using SOLTENOR.PluginFramework.BaseContracts;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework;
using System.Collections.Generic;

namespace NorroLix.Core
{
    /// <summary>
    /// Scan Completion Page - The Final Page
    /// </summary>
    public partial class ScanCompletionPage : SOLTENORContentPage, IRegionView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ScanCompletionPage()
        {
            InitializeComponent();
            // Get Page Content From Language File As An Escaped String - Convert It
            PageMainText.Text = Regex.Unescape(Soltenor.ResolveFirst<ILanguageProvider>().GetText("RESULT_DETAIL_PAGE_CONTENT"));
            EnableBackButtonOverride = true;
            CustomBackButtonAction = () =>
            {
                // Button We Want To Override
                OnBackButtonPressed();
            };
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
        /// Hardware Back Button Pressed
        /// </summary>
        /// <returns>True</returns>
        protected override bool OnBackButtonPressed()
        {
            // The task is started without being awaited so that the handler can return true at
            // once and consume the back press; the alert and navigation finish afterwards.
            OverrideAsync();
            return true;
        }

        private async Task OverrideAsync()
        {
            var wrapperService = Soltenor.Resolve<IThirdPartyWrapperHelperService>();
            if (wrapperService.IsWrapperSession)
            {
                var language = Soltenor.ResolveFirst<ILanguageProvider>();
                var warningTitle = language.GetText("SCAN_COMPLETION_CANCELLED_WARNING_TITLE");
                var warningMessage = language.GetText("SCAN_COMPLETION_CANCELLED_WARNING_MESSAGE");
                var warningConfirm = language.GetText("SCAN_COMPLETION_CANCELLED_WARNING_CONFIRM");
                var warningCancel = language.GetText("SCAN_COMPLETION_CANCELLED_WARNING_CANCEL");

                // DisplayAlert returns true for the confirm button and false for the cancel
                // button, so only choosing the cancel text leads to leaving for the third party.
                var cancelConfirm = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(warningTitle, warningMessage, warningConfirm, warningCancel);
                if (!cancelConfirm)
                {
                    var parameters = new Dictionary<String, String>();
                    // An empty dictionary is sent as the parameters.
                    wrapperService.ReturnToThirdParty(AuthenticationStatus.nhsfi_exited, parameters);
                }
                // In a wrapper session the method stops here either way; choosing confirm leaves
                // the user on this page.
                return;
            }
            
            // Outside a wrapper session, a new AppStartUp instance runs the startup sequence
            // again.
            var startUp = new AppStartUp();
            startUp.AppStart();
            return;
        }
    }
}
