/*
 * Hosts the camera preview for image capture and keeps its flash switch in step with the bound
 * ImageCaptureViewModel. NavigationComplete adds a ScanPreviewView as the first child of the
 * ScanPreviewContent layout. The flash click handler and both messenger callbacks later look it up
 * there at Children[0]. When the app goes to the background, the view model's flash state is saved
 * and the preview switch is turned off. On return to the foreground, both are set again after a
 * short delay. Back presses go to the view model's abort command, and leaving the page aborts the
 * result handler.
 */
using System;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.Plugin.GartaRen
{
    public partial class ImageCapturePage : SOLTENORContentPage, IRegionView, INavigationEvent
    {
        private ContentView _scanPreviewContentView;

        private INDXMessenger _messenger;

        /// <summary>
        /// Tokens returned by the two messenger subscriptions made in the constructor.
        /// </summary>
        private SOLTENORSubscriptionToken _enteredForeground;

        private SOLTENORSubscriptionToken _enteredBackground;

        /// <summary>
        /// Both messenger handlers act only on a change of this flag, so a repeated background or
        /// foreground message is ignored.
        /// </summary>
        private bool inBackground;
        /// <summary>
        /// savedFlashState holds the view model's FlashState from the last backgrounding, and
        /// flashWasOff is always its negation.
        /// </summary>
        private bool flashWasOff;
        private bool savedFlashState;

        public ImageCapturePage()
        {
            InitializeComponent();
            ILanguageProvider languageProvider = Soltenor.Resolve<ILanguageProvider>();
            base.Title = languageProvider.GetText("IMAGE_CAPTURE_TITLE");
            _messenger = Soltenor.Resolve<INDXMessenger>();

            EnableBackButtonOverride = true;
            CustomBackButtonAction = delegate
            {
                Soltenor.Resolve<INDXMessenger>().Publish(new SOLTENORResultDisplayedMessage(this));
            };

            _enteredBackground = _messenger.Subscribe<SOLTENORApplicationBackgroundMessage>(delegate (SOLTENORApplicationBackgroundMessage obj)
            {
                if (!inBackground)
                {
                    inBackground = true;

                    // Assumes NavigationComplete has already added the ScanPreviewView as the
                    // first child of ScanPreviewContent.
                    var scanPreviewContentView = ((RelativeLayout)FindByName("ScanPreviewContent")).Children[0] as ScanPreviewView;
                    var imageCaptureViewModel = BindingContext as ImageCaptureViewModel;

                    // Remembers the flash state before the preview switch is turned off;
                    // flashWasOff is set true exactly when the flash was off.
                    savedFlashState = imageCaptureViewModel.FlashState;
                    if (savedFlashState == false)
                    {
                        flashWasOff = true;
                    }
                    else
                    {
                        flashWasOff = false;
                    }

                    // Only the preview switch is turned off here; the view model's FlashState
                    // keeps its value until the foreground handler sets it.
                    scanPreviewContentView.FlashSwitchState = false;
                }
            });
            _enteredForeground = _messenger.Subscribe<SOLTENORApplicationForegroundMessage>(async delegate
            {
                if (inBackground)
                {
                    inBackground = false;
                    await System.Threading.Tasks.Task.Delay(50);

                    var scanPreviewContentView = ((RelativeLayout)FindByName("ScanPreviewContent")).Children[0] as ScanPreviewView;
                    var imageCaptureViewModel = BindingContext as ImageCaptureViewModel;

                    // flashWasOff true means the flash was off before backgrounding, so that off
                    // state is restored; otherwise the flash is turned back on.
                    if (flashWasOff)
                    {
                        imageCaptureViewModel.FlashState = savedFlashState;
                        scanPreviewContentView.FlashSwitchState = imageCaptureViewModel.FlashState;
                    }
                    else
                    {
                        // Example: a flash that was on when backgrounded gives savedFlashState
                        // true and flashWasOff false, so it is switched back on here.
                        imageCaptureViewModel.FlashState = true;
                        scanPreviewContentView.FlashSwitchState = true;
                    }
                }
            });

            EnableBackButtonOverride = true;
            // Runs OnBackButtonPressed, which hands the back press to the view model's abort
            // command.
            CustomBackButtonAction = delegate
            {
                OnBackButtonPressed();
            };
        }

        protected override bool OnBackButtonPressed()
        {
            var imageCaptureViewModel = BindingContext as ImageCaptureViewModel;

            if (imageCaptureViewModel != null)
            {
                imageCaptureViewModel.AbortCommand.Execute();
            }

            // Returning true stops the default back navigation, so leaving the page is left to the
            // abort command.
            return true;
        }

        public string GetRegionName()
        {
            // Names the region this view is placed in.
            return "Detail";
        }

        public void NavigationComplete()
        {
            IResultHandler resultHandler = (BindingContext as ImageCaptureViewModel).ResultHandler;
            ICameraInformation cameraInformation = Soltenor.ResolveFirst<ICameraInformation>();
            // Used as preview width divided by height, since the preview width below is
            // aspectRatio times the parent's height.
            double aspectRatio = cameraInformation.AspectRatio;
            RelativeLayout scanPreviewContent = (RelativeLayout)FindByName("ScanPreviewContent");
            ScanPreviewView scanPreviewView = new ScanPreviewView();
            // The flash switch is enabled only when the current test type allows toggling.
            scanPreviewView.FlashSwitchEnabled = resultHandler.TestType.EnableFlashToggle;
            scanPreviewContent.Children.Add(scanPreviewView, Constraint.RelativeToParent(delegate (RelativeLayout parent)
            {
                double width = parent.Width;
                double previewWidth = aspectRatio * parent.Height;
                
                if (previewWidth <= width)
                {
                    return 0.0;
                }

                // Centres an over-wide preview by shifting it left by half the overflow. Example:
                // aspect ratio 0.75 on a 400x800 parent gives a 600-wide preview and x = -100. A
                // preview no wider than the parent stays at x = 0.
                return (previewWidth - width) / 2.0 * -1.0;
            }), Constraint.Constant(0.0), Constraint.RelativeToParent((RelativeLayout l) => aspectRatio * l.Height), Constraint.RelativeToParent((RelativeLayout l) => l.Height));
        }

        public void HandleFlashClicked(object sender, EventArgs e)
        {
            var scanPreviewContentView = ((RelativeLayout)FindByName("ScanPreviewContent")).Children[0] as ScanPreviewView;
            var imageCaptureViewModel = BindingContext as ImageCaptureViewModel;

            // The view model is toggled first and its value then copied to the preview switch, so
            // both show the same state.
            imageCaptureViewModel.FlashState = !imageCaptureViewModel.FlashState;
            scanPreviewContentView.FlashSwitchState = imageCaptureViewModel.FlashState;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var imageCaptureViewModel = BindingContext as ImageCaptureViewModel;

            if (imageCaptureViewModel != null)
            {
                // Aborts the result handler whenever the page disappears with this view model
                // bound, not only after a back press.
                imageCaptureViewModel.ResultHandler.Abort();
            }
        }
    }
}
