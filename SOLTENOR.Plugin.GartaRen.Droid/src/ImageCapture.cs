/*
 * Coordinates image capture, one frame at a time, from the camera preview renderer for a
 * result-reading workflow. GetCapturedImage opens the capture view model once and waits until
 * CameraReady hands over the ScanPreviewViewRenderer. It then keeps asking the renderer for
 * frames. Each frame callback stores the image, marks it valid and completes
 * _imageCaptureCompletion through the private newImageCaptured event. Messenger subscriptions
 * close the view when a result is displayed, or show a loading overlay when collection saving
 * starts. Finished and Abort clear the ready and requested flags and cancel any pending wait, so
 * the next request opens the view model again.
 */
using System;
using System.Threading.Tasks;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using JalmeTix.Imaging.Android;

namespace SOLTENOR.Plugin.GartaRen.Droid
{
    public class ImageCapture : SOLTENORPluginViewModel, IImageCapture<EvrimexImage>
    {
        public ImageCapture()
        {
            // The completions and the token source are created up front, so the IsCompleted checks
            // in CameraReady and CapturedImageAction have an object to inspect before the first
            // request.
            _showViewModelCompletion = new TaskCompletionSource<bool>();
            _imageCaptureCompletion  = new TaskCompletionSource<bool>();
            _imageCaptureCancelled   = new System.Threading.CancellationTokenSource();
            _messenger               = Soltenor.Resolve<INDXMessenger>();
            _displayToken            = _messenger.Subscribe<SOLTENORResultDisplayedMessage>(Displayed);
            _collectionStartToken    = _messenger.Subscribe<SOLTENORCollectionSaveStartMessage>(ShowCollectionDialog);
            newImageCaptured         += CapturedImageAction;
        }

		/// <summary>
		/// The logger is resolved on first use and cached in _logger.
		/// </summary>
		private ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());

        /// <summary>
        /// Handles the start of a collection save by showing the capture view's loading overlay
        /// with localized text. It relies on _nativeRenderer having been set by CameraReady.
        /// </summary>
        private void ShowCollectionDialog(SOLTENORCollectionSaveStartMessage obj)
        {
            var imageViewModel = _nativeRenderer.ScanPreviewView.BindingContext as ImageCaptureViewModel;
            imageViewModel.LoadingOverlayText = Soltenor.Resolve<ILanguageProvider>().GetText("COLLECTION_OVERLAY_TEXT");
            imageViewModel.IsLoading = true;
        }

        /// <summary>
        /// Handles a displayed result by closing the capture view and dropping the renderer and the
        /// ready flag, so the next request has to wait for a fresh CameraReady. It also disposes
        /// the detector overlay that the renderer registered in SurfaceChanged.
        /// </summary>
        private void Displayed(SOLTENORResultDisplayedMessage obj)
        {
			Logger.Print("Displayed");
            if (_nativeRenderer != null)
            {
                (_nativeRenderer.ScanPreviewView.BindingContext as ImageCaptureViewModel).Close();
            }

            _cameraReady = false;
            _nativeRenderer = null;
            Soltenor.ResolveFirst<IDetector<EvrimexImage>>().DisposeOverlayView();
        }
        
        #region Fields
        private bool _cameraReady;
        private ScanPreviewViewRenderer _nativeRenderer;

        private TaskCompletionSource<bool> _showViewModelCompletion;
        private TaskCompletionSource<bool> _imageCaptureCompletion;
        private System.Threading.CancellationTokenSource _imageCaptureCancelled;
        private IResultHandler _resultHandler = null;
        private SOLTENORSubscriptionToken _displayToken;
        private SOLTENORSubscriptionToken _collectionStartToken;
        private INDXMessenger _messenger;

        private EvrimexImage _latestImage;
        private bool _latestImageValid;
        private bool _showViewModelRequested = false;
        private ILoggerService _logger = null;
        private object thisLock = new object();

        #endregion

        public bool IsFocusing { get; set; }

        public async Task<ImageCaptureData<EvrimexImage>> GetCapturedImage(IResultHandler resHandler)
        {
            Logger.Print("ImageCapture Image Requested");
			// While no camera is ready, the handler is stored and only the first permitted request
			// opens the view. Any further request made while that view is still pending returns
			// null at once.
			if (!_cameraReady)
            {
				_resultHandler = resHandler; 
                // only prompt for Image capture when required
                if (!_resultHandler.PermitReadResult)
                    return null;

                // only Show View Model when awating one
                if (!_showViewModelRequested) 
                { 
                    _showViewModelRequested = true;
                    _showViewModelCompletion = new TaskCompletionSource<bool>();
                    ShowViewModel<ImageCaptureViewModel>(new { ResultHandlerType = _resultHandler.GetType().FullName });
                    Logger.Print( "ImageCapture Awaiting Camera Ready");
                    // Resumes only when CameraReady completes this task, after the renderer's
                    // surface has been configured.
                    await _showViewModelCompletion.Task;
                    // A fresh completion is created before the first frame is requested, so that
                    // frame's callback completes this instance.
                    _imageCaptureCompletion = new TaskCompletionSource<bool>();
                    GetAnotherImage();
                }
                else
                    return null;
            }
            // no first image so wait for it
            if (_latestImage == null || !_latestImageValid)
            {
				_latestImageValid = false;
				Logger.Print("ImageCapture Awaiting ImageCapture");
				_imageCaptureCancelled = new System.Threading.CancellationTokenSource();
                var captured = _imageCaptureCompletion.Task;
                var delay    = Task.Delay(500, _imageCaptureCancelled.Token);
                await Task.WhenAny(captured, delay);
            }
			Logger.Print("ImageCapture Image Provided");
            // clear and repeat the capture process
            _latestImageValid = false;
            _imageCaptureCompletion = new TaskCompletionSource<bool>();
            GetAnotherImage();
            return new ImageCaptureData<EvrimexImage>{ImageData = _latestImage};
        }
        /// <summary>
        /// Raised from the renderer's frame callback and wired to CapturedImageAction in the
        /// constructor.
        /// </summary>
        private event EventHandler newImageCaptured;

        private void CapturedImageAction( object sender, EventArgs e)
        {
            // Only a still-pending completion is completed, because calling SetResult on an
            // already completed TaskCompletionSource throws.
            if (!_imageCaptureCompletion.Task.IsCompleted &&
                !_imageCaptureCompletion.Task.IsCanceled &&
                !_imageCaptureCompletion.Task.IsFaulted )
            {
                _imageCaptureCompletion.SetResult( true);

            }
            else
            {
                Logger.Print("problem");
            }

        }
        private void GetAnotherImage()
        {
			Logger.Print("ImageCapture Started");
			_latestImageValid = false;
            // The renderer calls this lambda with exactly one preview frame per CaptureImage
            // request.
            _nativeRenderer.CaptureImage(image => {
				Logger.Print("ImageCapture Finished");
                _latestImage = image;
                _latestImageValid = true;
                newImageCaptured(this, null);
            });
        }

        public void CameraReady(object sender)
        {
            _cameraReady = true;
            // sender must be a ScanPreviewViewRenderer, or the cast throws.
            _nativeRenderer = (ScanPreviewViewRenderer)sender;
            // The view-model wait is completed only once. Later CameraReady calls, for example
            // after a surface change, just update the renderer reference.
            if (!_showViewModelCompletion.Task.IsCompleted &&
                !_showViewModelCompletion.Task.IsCanceled &&
                !_showViewModelCompletion.Task.IsFaulted )
            {
                _showViewModelCompletion.SetResult( true);

            }
        }

        public void Finished()
        {
            // Resets the request state so the next GetCapturedImage opens the view again. It also
            // puts the capture view into its loading state and turns off the torch.
            _showViewModelRequested = false;
            _imageCaptureCancelled?.Cancel();
            _cameraReady = false;
            if (_nativeRenderer != null)
                (_nativeRenderer.ScanPreviewView.BindingContext as ImageCaptureViewModel).IsLoading = true;
            _nativeRenderer?.TurnOffFlash();

            Logger.Log(LogLevel.Debug, "GartaRen: Finished");
        }

        /// <summary>
        /// Does the same state reset as Finished, but leaves the view and the flash untouched.
        /// </summary>
        public void Abort()
        {
            _showViewModelRequested = false;
            _imageCaptureCancelled?.Cancel();
            _cameraReady = false;
            Logger.Log(LogLevel.Debug, "GartaRen: Aborted");
        }

        public object GetViewModel()
        {
            return _nativeRenderer.ScanPreviewView.BindingContext as ImageCaptureViewModel;
        }
    }
}
