/*
 * Shows a live camera preview for capturing images and keeps its flash in step with the app's
 * background and foreground state. Once navigation completes, a ScanPreviewView sized from the
 * camera aspect ratio is added as the first child of ScanPreviewContent; the flash toggle, the
 * messenger handlers and the view model all reach the preview through that child. Messenger
 * subscriptions are made in OnAppearing and disposed in OnDisappearing, which also re-enables the
 * scan button and aborts the view model's result handler. A back press from either the hardware or
 * the navigation bar opens a confirmation alert before leaving.
 */
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.Plugin.GartaRen;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorroLix.Core
{
    /// <summary>
    /// A page for displaying the View that can be used to capture images from the camera based on a specified ImageCaptuerViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageCapturePage : SOLTENORContentPage, IRegionView, INavigationEvent
    {
        //Messenger Subscriptions for Handling App Switching
        private INDXMessenger _messenger;
        /// <summary>
        /// A null token means there is no active subscription, so OnAppearing can tell whether to
        /// subscribe again when the page reappears; OnDisappearing disposes both tokens and sets
        /// them back to null.
        /// </summary>
        private SOLTENORSubscriptionToken _enteredForeground;
        private SOLTENORSubscriptionToken _enteredBackground;

        //find out if app is in the background
        private bool inBackground = false;
        private bool flashPress = false;
        bool flash = false;

        /// <summary>
        /// Creates a new instance of the ImageCapture page.
        /// </summary>
        public ImageCapturePage()
        {
            InitializeComponent();
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("IMAGE_CAPTURE_TITLE");
            _messenger = Soltenor.Resolve<INDXMessenger>();
            EnableBackButtonOverride = true;
            // Sends the navigation-bar back button through the same confirmation dialog as the
            // hardware back button.
            CustomBackButtonAction = () => { OnBackButtonPressed(); };
          
            //Get the Relative Layout
            RelativeLayout layout = this.FindByName<RelativeLayout>("RelativeLayout");
            
        }

        private void Handle_Test_Clicked(object sender, EventArgs e)
        {
            RelativeLayout scanpreviewContent = this.FindByName<RelativeLayout>("ScanPreviewContent");

            // The preview is expected as Children[0], which is only there after NavigationComplete
            // has added it; the as-casts give null if the child or the binding context is of
            // another type.
            ScanPreviewView ScanPreview = scanpreviewContent.Children[0] as ScanPreviewView;
            ImageCaptureViewModel model = base.BindingContext as ImageCaptureViewModel;


            // The model holds the flash state and the preview follows it, so a tap that turns
            // FlashState from false to true also sets the preview's switch to true.
            model.FlashState = !model.FlashState;
            ScanPreview.FlashSwitchState = model.FlashState;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_enteredBackground == null)
            {
                _enteredBackground = _messenger.Subscribe<SOLTENORApplicationBackgroundMessage>((SOLTENORApplicationBackgroundMessage obj) =>
                {
                    // Only the first background message acts; later ones are ignored until a
                    // foreground message clears the flag.
                    if (!inBackground)
                    {
                        //if back ground set flag.
                        inBackground = true;
                        RelativeLayout scanpreviewContent = this.FindByName<RelativeLayout>("ScanPreviewContent");

                        ScanPreviewView ScanPreview1 = scanpreviewContent.Children[0] as ScanPreviewView;


                        ScanPreview1.FlashSwitchState = false;
                    }

                });
            }

            if (_enteredForeground == null)
            {
                _enteredForeground = _messenger.Subscribe<SOLTENORApplicationForegroundMessage>(async (SOLTENORApplicationForegroundMessage obj) =>
                {
                    // A foreground message only acts after a background message has set the flag,
                    // so a foreground message that arrives first changes nothing.
                    if (inBackground)
                    {
                        //if back ground set flag.
                        inBackground = false;


                        // The handler is async, so the messenger call returns at this await; the
                        // switch is set about 500 ms later.
                        await Task.Delay(500);

                        RelativeLayout scanpreviewContent = this.FindByName<RelativeLayout>("ScanPreviewContent");

                        ScanPreviewView ScanPreview1 = scanpreviewContent.Children[0] as ScanPreviewView;

                        ScanPreview1.FlashSwitchState = true;
                        //turning flash switch on when app is active.

                    }
                
                });
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Both tokens are assumed to exist, which holds only if OnAppearing ran first.
            _enteredBackground.Dispose();
            _enteredForeground.Dispose();
            _enteredBackground = null;
            _enteredForeground = null;

            // Publishes the scan-button-enabled message with true each time the page disappears.
            Soltenor.Resolve<INDXMessenger>().Publish(new SOLTENORIsScanButtonEnabledMessage(this, true));

            ImageCaptureViewModel model = BindingContext as ImageCaptureViewModel;
            // Stops the view model's ResultHandler whenever the page disappears.
            model.ResultHandler.Abort();
        }

        /// <summary>
        /// Get the name of the region within the page for sub-views to attach to.
        /// </summary>
        /// <returns>The name of the attach point.</returns>
        public string GetRegionName()
        {
            return RegionConstants.Detail;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the default navigation does not run;
        /// the dialog is queued on the main thread and finishes after this method has returned.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var languageProvider = Soltenor.ResolveFirst<ILanguageProvider>();
                var closeTitle = languageProvider.GetText("TEST_CHOREOGRAPHY_IMAGE_CAPTURE_CLOSE_TITLE");
                var closeMessage = languageProvider.GetText("TEST_CHOREOGRAPHY_IMAGE_CAPTURE_CLOSE_MESSAGE");

                var confirmClose = languageProvider.GetText("TEST_CHOREOGRAPHY_IMAGE_CAPTURE_CLOSE_CONFIRM");
                var cancelClose = languageProvider.GetText("TEST_CHOREOGRAPHY_IMAGE_CAPTURE_CLOSE_CANCEL");

                var wrapperService = Soltenor.Resolve<IThirdPartyWrapperHelperService>();

                // In a wrapper session the alert uses fixed English text instead of the language
                // provider. Confirming returns to the third party with ApplicationDisplayError and
                // an empty dictionary.
                if (wrapperService.IsWrapperSession)
                {
                    var close = await Application.Current.MainPage.DisplayAlert("Go Back?", "Going back now will cause the scanning process to Cancel. This will render the test invalid", "Cancel Scan", "Keep Going");
                    if (close)
                    {
                        wrapperService.ReturnToThirdParty(AuthenticationStatus.ApplicationDisplayError, new System.Collections.Generic.Dictionary<string, string>());
                    }
                    return;
                }else
                {
                    // Confirming restarts the app flow through AppStartUp.AppStart; cancelling
                    // leaves the page as it is.
                    var close = await Application.Current.MainPage.DisplayAlert(closeTitle, closeMessage, confirmClose, cancelClose);
                    if (close)
                    {
                        var appStart = new AppStartUp();
                        appStart.AppStart();
                    }
                }
            });
            return true;
        }



        /// <summary>
        /// Called by the view model when navigation is complete and it's okay to start doing non-essential work.
        /// </summary>
        public void NavigationComplete()
        {
            RelativeLayout scanpreviewContent = this.FindByName<RelativeLayout>("ScanPreviewContent");

            var cameraSettings = Soltenor.ResolveFirst<ICameraInformation>();
            var asp = cameraSettings.AspectRatio;

            var scanPreview = new ScanPreviewView();
            scanPreview.FlashSwitchEnabled = true;
            // The preview is as tall as its parent and asp × height wide.
            scanpreviewContent.Children.Add(scanPreview,
            xConstraint: Constraint.RelativeToParent((parent) =>
            {
                var parentWidth = parent.Width;
                var previewWidth = asp * parent.Height;
                // If the preview is wider than the parent it is shifted left by half the overflow,
                // so it is centred and cropped on both sides. For example, with asp 0.75 and a
                // 400×1000 parent, the width is 750, the overflow is 350 and x = −175. With asp
                // 0.3 the width is 300, which fits, so x = 0 and the preview is left-aligned.
                if (previewWidth <= parentWidth)
                    return 0;
                else
                    return ((previewWidth - parentWidth) / 2) * -1;
            }),
            yConstraint: Constraint.Constant(0),
            widthConstraint: Constraint.RelativeToParent((l) => { return asp * l.Height; }),
            heightConstraint: Constraint.RelativeToParent((l) => { return (l.Height); }));

            // Reads the resource flag, with false as the default when it is not set.
            var timerEnabled = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("ImageCaptureWOIMaxScanDurationEnabled", false);
            if (timerEnabled)
            {
                 var model = this.BindingContext as ImageCaptureViewModel;
            };
        }
    }
}
