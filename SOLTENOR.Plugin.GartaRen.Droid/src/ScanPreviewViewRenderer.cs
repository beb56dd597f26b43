/*
 * Android renderer that hosts a camera preview in a full-size FrameLayout holding a SurfaceView,
 * and supplies single preview frames to the image capture service. The SurfaceView holder
 * callbacks drive the camera. SurfaceCreated opens the camera and binds it to the surface.
 * SurfaceChanged checks focus and torch support against the current test type, sets the preview
 * size and orientation, starts the preview and reports CameraReady. SurfaceDestroyed stops and
 * releases the camera. CaptureImage arms the preview callback, and OnPreviewFrame disarms it after
 * one frame, optionally reverses the bytes, wraps them as an EvrimexImage and passes it to the
 * stored callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using JalmeTix.Imaging;
using JalmeTix.Imaging.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


namespace SOLTENOR.Plugin.GartaRen.Droid
{
	public class ScanPreviewViewRenderer : ViewRenderer<ScanPreviewView, FrameLayout>, ISurfaceHolderCallback, Camera.IAutoFocusCallback, Camera.IPreviewCallback
	{
        public ViewGroup ViewGroup;
        public SurfaceView SurfaceView;
        public ScanPreviewView ScanPreviewView;
		private ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());

		/// <summary>
		/// Arms the preview callback so that the next frame reaches OnPreviewFrame. With no open
		/// camera, the callback is only stored, and nothing in this class arms it later.
		/// </summary>
		public void CaptureImage(Action<EvrimexImage> callback)
		{
			Logger.Print("PreviewRenderer: CaptureImage called");
            _captureImageCallback = callback;
            if (_camera != null)
            {
                _camera.SetPreviewCallback(this);
            }
        }

        public void Finished()
        {
            _viewModel.Close();
        }

        public void TurnOffFlash()
        {
            var cp = _camera.GetParameters();
            // "off" and "torch" are Android Camera.Parameters flash mode values. The torch keeps
            // the flash lit continuously.
            cp.FlashMode = "off";
            _camera.SetParameters( cp);
        }

        public void TurnOnFlash()
        {
            var cp = _camera.GetParameters();
            cp.FlashMode = "torch";
            _camera.SetParameters( cp);
        }

		public void SetFlashState(bool state)
		{
			TorchSwitch(state);
		}

		FrameLayout _layout;

        public ScanPreviewViewRenderer()
        {

            // -1 is MATCH_PARENT, so the layout fills its parent in both directions. The
            // SurfaceView added to it is where the camera preview is drawn.
            _layout = new FrameLayout(Context);
            FrameLayout.LayoutParams vgp = new FrameLayout.LayoutParams(-1, -1);
            _layout.LayoutParameters = vgp;

            SurfaceView = new SurfaceView(Context);
            _layout.AddView(SurfaceView);

            // One alert builder is reused for every camera setup failure in SurfaceChanged, where
            // it is shown on the main thread.
            _alert = new Android.App.AlertDialog.Builder(Context);
            _alert.SetTitle("Error");
            _alert.SetMessage("Could not set up Camera");
            _alert.SetPositiveButton("Ok", (s,x) => {});
        }
                
        /// <summary>
        /// A tap with an open camera starts a one-shot auto focus and marks the capture service as
        /// focusing. OnAutoFocus clears that flag on success. The touch is always passed on to the
        /// base handler.
        /// </summary>
        public override bool OnTouchEvent( MotionEvent e)
        {
            if (_camera == null)
                return base.OnTouchEvent(e);
            Soltenor.ResolveFirst<IImageCapture<EvrimexImage>>().IsFocusing = true;
            var cp = _camera.GetParameters();
            cp.FocusMode = "auto";
            _camera.SetParameters( cp);
            _camera.AutoFocus(this);
            return base.OnTouchEvent(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender,e);
            // The flash switch is applied only when the element enables it. The property is
            // matched by its name string.
            if( e.PropertyName == "FlashSwitchState")
            {
                var scanPreviewView = sender as ScanPreviewView;
                if( (scanPreviewView!= null) && scanPreviewView.FlashSwitchEnabled)
                {
                    SetFlashState(scanPreviewView.FlashSwitchState);
				}
            }
        }           

		/// <summary>
		/// A null new element is treated as teardown and releases the camera through
		/// SurfaceDestroyed. Otherwise the renderer binds the view model, installs the layout and
		/// registers for surface callbacks. _camera stays null until SurfaceCreated opens it.
		/// </summary>
		protected override async void OnElementChanged(ElementChangedEventArgs<ScanPreviewView> e)
		{
			base.OnElementChanged(e);
            this.ScanPreviewView = e.NewElement;
            if (e.NewElement == null)
            {
                SurfaceDestroyed(_surfaceHolder);
                return;
            }

            ScanPreviewView.RequiresTouchToFocus = true;
            _viewModel = ScanPreviewView.BindingContext as ImageCaptureViewModel;

            SetNativeControl(_layout);

            _surfaceHolder = SurfaceView.Holder;
            _surfaceHolder.AddCallback(this);
            _surfaceHolder.SetType(SurfaceType.PushBuffers);
            _camera = null;
            _width = 0;
            _height = 0;
		}

        public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int previewWidth, int previewHeight)
        {
            var imageCapture = Soltenor.ResolveFirst<IImageCapture<EvrimexImage>>();
			// IsFocusing is set before any check, so it stays true if setup stops early below.
			imageCapture.IsFocusing = true;
            var resultHandler = _viewModel.ResultHandler;
            // No setup happens when the camera failed to open or the handler does not permit
            // reading.
            if (_camera == null || !resultHandler.PermitReadResult)
                return;

            Camera.Parameters cp = _camera.GetParameters();
            Camera.CameraInfo ci = new Camera.CameraInfo();
            // Only camera 0 is inspected. An orientation of 270 makes frames get reversed in
            // OnPreviewFrame and the display rotate by 270. _cameraDataReversed is only ever set
            // to true.
            Android.Hardware.Camera.GetCameraInfo(0, ci);
            if(ci.Orientation == 270)
            {
                _cameraDataReversed = true;
            }
            IList<String> sfm = cp.SupportedFocusModes;

            // Modes are matched by substring, so any supported mode name containing "auto" or
            // "macro" counts.
            bool focusModeAuto = sfm.Any(x => x.Contains("auto"));
            bool focusModeMacro = sfm.Any(x => x.Contains("macro"));
            bool isMacroRequired = resultHandler.TestType.CameraMacroFocusRequired;
            // all tests require auto focus
            if ((isMacroRequired && !focusModeMacro) || (!focusModeAuto))
            {
                Device.BeginInvokeOnMainThread(() => _alert.Show());
                return;
            }
            // Macro overrides auto when the test type requires it.
            cp.FocusMode = "auto";
            if(isMacroRequired)
            {
                cp.FocusMode = "macro";
            }

            bool isTorchRequired = resultHandler.TestType.FlashRequired;

            if(isTorchRequired)
            {
                // A null list of flash modes counts as zero torch modes, which also fails setup
                // when the torch is required.
                var torchMode = cp.SupportedFlashModes?.Count(X => X.Contains("torch")) ?? 0;
                if( torchMode <= 0 )
                {
                    Device.BeginInvokeOnMainThread(() => _alert.Show());
                    Android.Util.Log.Error("GartaRen.Droid", "Flash Mode set fail!");
                    return;
                }
            }
            
			foreach (var item in _camera.GetParameters().SupportedPreviewSizes)
			{
				Logger.Print("Height: {0}, Width: {1}", item.Height, item.Width);
			}
			// The preview size comes from ICameraInformation and not from getOptimalPreviewSize.
			// The supported sizes above are only logged.
			var optimalSize = (Camera.Size)Soltenor.ResolveFirst<ICameraInformation>().OptimalResolution;
            _width = optimalSize.Width;
            _height = optimalSize.Height;
            cp.SetPreviewSize(_width,_height);
            // width*height is the byte length of the luminance plane in the default NV21 preview
            // format. For 1280x720 it is 921600, with a middle of 460800, and FlipRawData uses
            // both values.
            _previewDataLength = _width * _height;
            _middlePreviewDataLength = _previewDataLength / 2;
            
            if(!_cameraDataReversed)
            {
                _camera.SetDisplayOrientation(90);
            }
            else
            {
                _camera.SetDisplayOrientation(270);
            }                      
            _camera.SetParameters(cp);
            _camera.StartPreview();

            if(isTorchRequired)
            {
                // The torch is switched on 200 ms after the preview starts, in a task
                // continuation.
                Task.Delay(200).ContinueWith(_ => { TorchSwitch(true); });
            }

            // The detector draws its overlay on this layout. ImageCapture.Displayed disposes it.
            Soltenor.ResolveFirst<IDetector<EvrimexImage>>().RegisterOverlayView(_layout);

            // CameraReady releases the pending GetCapturedImage wait. The initial auto focus then
            // follows.
            imageCapture.CameraReady(this);
            _camera.AutoFocus(this);
        }

        /// <summary>
        /// Does nothing when no camera is open.
        /// </summary>
        private void TorchSwitch(bool state)
        {
            if (_camera != null)
            {
                Log.Debug("Scan", "TorchSwitch("+ state.ToString() +")");
                Camera.Parameters p = _camera.GetParameters();
                if (state)
                {
                    p.FlashMode = "torch";
                }
                else
                {
                    p.FlashMode = "off";
                }
                _camera.SetParameters(p);
            }
        }

        /// <summary>
        /// Camera.Open opens the first back-facing camera and binds its preview to this surface.
        /// After a general failure, any opened camera is released and _camera is left null, so
        /// SurfaceChanged and taps do nothing.
        /// </summary>
        public void SurfaceCreated(ISurfaceHolder holder)
        {
            try
            {
                _camera = Camera.Open();
                _camera.SetPreviewDisplay(holder);
            } 
            catch (AndroidRuntimeException exception)
            {
                Log.Error("Scan", "Failed to connect to camera!", exception);
            }
            catch (Exception)
            {
                if (_camera != null)
                { 
                    _camera.Release();
                    _camera = null;
                }
                Log.Error("Scan", "Failed to set camera preview surface!");
            }
        }

        /// <summary>
        /// Stops the preview and detaches the frame callback before releasing the camera. A second
        /// call does nothing, since _camera is null afterwards.
        /// </summary>
        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            _camera?.StopPreview();
            _camera?.SetPreviewCallback(null);
            if (_camera != null)
            {
                _camera.Release();
                _camera = null;
            }
        }


        public void OnAutoFocus(bool success, Camera camera)
        {

            if (success)
            {
                // After the first successful focus, continuous focus holds the image where supported
                // and macro is not required; failure retries indefinitely.
                Soltenor.ResolveFirst<IImageCapture<EvrimexImage>>().IsFocusing = false; 
                var cp = _camera.GetParameters();
                var focusModes = cp.SupportedFocusModes;
                // Continuous focus is used only when the device lists it and the test type does
                // not require macro focus.
                if (focusModes != null && focusModes.Contains("continuous-picture")
                    && !_viewModel.ResultHandler.TestType.CameraMacroFocusRequired)
                {
                    cp.FocusMode = "continuous-picture";
                    _camera.SetParameters(cp);
                }
            }
            else
            {
                _camera.AutoFocus(this);
            }
        }
        public void OnPreviewFrame(byte[] data, Camera camera)
        {
			Logger.Print("PreviewRenderer: OnPreviewFrame");
            Log.Debug("Scan", "onPreviewFrame() w/ "+data.Length + " bytes of data");
            // The callback is disarmed at once, so each CaptureImage delivers only one frame.
            _camera.SetPreviewCallback(null);
             
            if(_cameraDataReversed)
            {
                FlipRawData(ref data);
            }     
            var imageCaptureData = new ImageCaptureData<byte[]>();
            imageCaptureData.ImageData = data;
            imageCaptureData.Height = _height;
            imageCaptureData.Width = _width;
			Logger.Print("Width: {0}", _width);
			Logger.Print("Height: {0}", _height);
            // The region of interest covers the whole frame, and the image wraps the possibly
            // reversed bytes with the preview width and height.
            JalmeTix.Imaging.ImageBasics.ROI roi = new JalmeTix.Imaging.ImageBasics.ROI(0,0,_width,_height);

            var nimage = new JalmeTix.Imaging.Android.EvrimexImage(data,roi,_width,_height);          
            _captureImageCallback( nimage);
        }

        /// <summary>
        /// Picks the size whose width/height ratio is within 0.05 of previewHeight/previewWidth and
        /// whose height is closest to previewWidth. It falls back to the closest height when no
        /// size matches the ratio. For a 720x1280 preview, 1920x1080 has a difference of 360 and
        /// 1280x720 a difference of 0, so 1280x720 wins. A null or empty list gives null.
        /// </summary>
        Android.Hardware.Camera.Size getOptimalPreviewSize(IList<Android.Hardware.Camera.Size> sizeList, int previewWidth, int previewHeight)
        {
            if (sizeList == null)
                return null;

            Android.Hardware.Camera.Size optimalSize = null;
            double minDiff = Double.MaxValue;  

            foreach (var size in sizeList)
            {
                // The ratio is compared with the view's dimensions swapped, which matches a
                // landscape camera size to a portrait view.
                if (Math.Abs(((double)size.Width / (double)size.Height) - ((double)previewHeight / (double)previewWidth)) > 0.05)
                {
                    continue;
                }

                if (Math.Abs(size.Height - previewWidth) < minDiff)
                {
                    optimalSize = size;
                    minDiff = Math.Abs(size.Height - previewWidth);
                }
            }

            if (optimalSize == null)
            {
                foreach (var size in sizeList)
                {
                    if (Math.Abs(size.Height - previewWidth) < minDiff)
                    {
                        optimalSize = size;
                        minDiff = Math.Abs(size.Height - previewWidth);
                    }
                }
            }

            return optimalSize;
        }

        private ISurfaceHolder _surfaceHolder;
        /// <summary>
        /// _camera is null whenever no camera is open, and most methods check for this.
        /// </summary>
        private Android.Hardware.Camera _camera;
        private int _width;
        private int _height;
        private Android.App.AlertDialog.Builder _alert;

        /// <summary>
        /// Set by CaptureImage and invoked once per armed preview frame.
        /// </summary>
        private Action<EvrimexImage> _captureImageCallback;

        private ImageCaptureViewModel _viewModel;
        
        private int _previewDataLength;
        private int _middlePreviewDataLength;
        private bool _cameraDataReversed = false;
		private ILoggerService _logger = null;

		/// <summary>
		/// Reverses the first _previewDataLength bytes in place by swapping each index with its
		/// mirror, which rotates the luminance plane by 180 degrees. Any chroma bytes after it are
		/// left untouched. For a 4x2 frame the length is 8 and the middle is 4, so the swaps are
		/// 0↔7, 1↔6, 2↔5 and 3↔4.
		/// </summary>
		private void FlipRawData( ref byte[] yuvData)
		{
			{
				// offset of 1 empirically determined to result in correctly oriented data
                for (int ii = 0; ii < _middlePreviewDataLength; ii++)
                {
                    var swapIntensity = yuvData[ii];
                    yuvData[ii]                              = yuvData[_previewDataLength - 1 - ii];
                    yuvData[_previewDataLength - 1 - ii]     = swapIntensity;
                }

			}
		}
	}
}
