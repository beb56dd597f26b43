/*
 * Runs background point-model fitting on camera frames and hands each pass's frame and homography
 * to the caller, while drawing the fit over the camera preview. GetDetectedImage sets everything
 * up on its first call, then waits on a TaskCompletionSource that one background pass completes
 * through newDetectedImage; each call starts the next pass before it returns. Passes share
 * _latestImage, _homography and _latestImageValid with the caller, and _passLock keeps a pass from
 * storing results after Finished or Abort. OverlayView receives fresh transforms on the main
 * thread and projects the model points through them onto a canvas rotated 90 degrees.
 */
using System;
using SOLTENOR.PluginFramework;
using JalmeTix.Imaging.Android;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Android.Content;
using JalmeTix.Imaging.Logging;
using SOLTENOR.PluginFramework.BaseContracts;
using System.Threading.Tasks;
using System.Diagnostics;
using Xamarin.Forms;
using JalmeTix.Imaging.Algebra;
using System.Threading;
using JalmeTix.Imaging.PointModel;
using JalmeTix.Imaging.Geometry;
using System.Collections.Generic;



namespace SOLTENOR.Plugin.DALREBEXDetector.Droid
{
  public class DALREBEXDetector : SOLTENORPluginClass, IDetector<EvrimexImage>
  {
    EvrimexImage _latestImage;
    /// <summary>
    /// Homography of the last pass, or null when that pass did not succeed; handed out together
    /// with _latestImage.
    /// </summary>
    object _homography;
    /// <summary>
    /// Set by a successful pass and cleared by GetDetectedImage when it hands out a result, so a
    /// ready frame is returned without waiting at most once.
    /// </summary>
    bool _latestImageValid;
    /// <summary>
    /// A pass reads this under _passLock before storing results; GetDetectedImage reads it without
    /// the lock to decide whether to set up.
    /// </summary>
    bool _started;
    readonly object _passLock = new object();


    EvrimexImage _image;

    PointModelFitter _dalrebexFitter;
    Matrix _currentHomography;
    /// <summary>
    /// Start transform from the fitter, kept apart from _currentHomography, which Run refines in
    /// place, so the overlay can be set up from it.
    /// </summary>
    Matrix _initialHomography;

    OverlayView _overlayView;
    /// <summary>
    /// Makes the overlay scales get computed once per start; Finished and Abort clear it.
    /// </summary>
    bool _offsetSet;
    float _prevWidth;
    float _prevHeight;

    event EventHandler newDetectedImage;

    Stopwatch _stopwatch;

    /// <summary>
    /// Completed by newDetectedImage at the end of each signalled pass; GetDetectedImage awaits it
    /// and then replaces it.
    /// </summary>
    TaskCompletionSource<bool> _tcs;

    CancellationTokenSource _cts;



    IImageCapture<EvrimexImage> _imageCapture;

    ILateralFlowAnalysisAgent _analysisAgent;


    IResultHandler _resultHandler;
    
    ILoggerService _logger;
    ILoggerService Logger
    {
      // Resolved on first use and cached.
      get { return _logger ?? (_logger = Soltenor.Resolve<ILoggerService>()); }
    }


    public DALREBEXDetector()
    {
      newDetectedImage += (sender, e) =>
      {
        // Completes the current pass's task, releasing a waiting GetDetectedImage.
        _tcs.SetResult(true);
      };
    }



    #region IDetector implementation
    public async Task<DetectedImageData<EvrimexImage>> GetDetectedImage(IResultHandler resHandler, ILateralFlowAnalysisAgent analAgent)
    {
      if (!_started)
      {
        _resultHandler = resHandler;
        _analysisAgent = analAgent;
        //get the ImageCapture object
        _imageCapture = Soltenor.ResolveFirst<IImageCapture<EvrimexImage>>();

        Logger.Log(LogLevel.Info, "DALREBEXDetector: Image Capture Resolved");

        _prevWidth = _resultHandler.SizeDALREBEX.Width;
        _prevHeight = _resultHandler.SizeDALREBEX.Height;

        // Each side is truncated before multiplying: a 400.7 by 200 size gives 400 * 200 = 80000.
        DesiredInputSize = (int)_prevWidth * (int)_prevHeight;

        _analysisAgent.ResultDALREBEX = EResultDALREBEX.Unknown;
        _offsetSet = false;
        _started = true;

        // The two bounds reach the fitter as one two-element array, minimum first.
        float minConformanceFactor = _resultHandler.TestType.TestDALREBEXMinConformanceProbability;
        float maxConformanceFactor = _resultHandler.TestType.TestDALREBEXMaxConformanceProbability;
        _dalrebexFitter = new PointModelFitter(global::Android.App.Application.Context, _resultHandler.SizeDALREBEX, 20f, 200, 
                                          Math.PI / 8.0, new float[] { minConformanceFactor, maxConformanceFactor }, 
                                          _resultHandler.PointModel, _resultHandler.Classifier, _resultHandler.ModeDALREBEX, (ILogger)null);

        _initialHomography = _dalrebexFitter.GetInitialTransform(_resultHandler.SizeDALREBEX, _resultHandler.PointModel);
        // A copy, because Run updates _currentHomography by reference and the initial transform
        // must stay unchanged.
        _currentHomography = _initialHomography.Copy();

        _stopwatch = new Stopwatch();
        _cts = new CancellationTokenSource();
        _tcs = new TaskCompletionSource<bool>();

        GetAnotherDetection(resHandler);
      }

      // Waits when no valid frame is ready or the previous background run has not yet signalled; a
      // frame already found and signalled by that run is returned without waiting.
      if (_latestImage == null || !_latestImageValid || !_tcs.Task.IsCompleted)
      {
        _cts = new CancellationTokenSource();
        await _tcs.Task;
      }

      // Cleared before the next pass starts, so the next call waits unless that pass succeeds
      // first. After a wait, the returned homography is null if the pass that signalled did not
      // succeed.
      _latestImageValid = false;

      // A fresh source must exist before the next pass can signal, since newDetectedImage
      // completes whichever _tcs is current.
      _tcs = new TaskCompletionSource<bool>();
      GetAnotherDetection(resHandler);
  
      return new DetectedImageData<EvrimexImage> { Image = _latestImage, Homography = _homography };
    }



    /// <summary>
    /// Cancels pending work, drops the fitter so the overlay update stops using it, and clears
    /// _started under the lock so a pass still running ends without storing results or signalling;
    /// the capture is then told to finish.
    /// </summary>
    public void Finished()
    {
      if(_cts != null)
        _cts.Cancel();
      _dalrebexFitter = null;
      lock (_passLock)
        _started = false;
      _imageCapture.Finished();
      _offsetSet = false;

      Logger.Log(LogLevel.Info, "DALREBEXDetector: Finished");
    }

    /// <summary>
    /// Same teardown as Finished, except the capture is aborted instead of finished.
    /// </summary>
    public void Abort()
    {
      if (_cts != null)
        _cts.Cancel();
      _dalrebexFitter = null;
      lock (_passLock)
        _started = false;
      _imageCapture.Abort();
      _offsetSet = false;

      Logger.Log(LogLevel.Info, "DALREBEXDetector: Aborted");

    }

    /// <summary>
    /// Pixel count of the model size, set on the first GetDetectedImage.
    /// </summary>
    public int DesiredInputSize
    {
      get;
      private set;
    }
    #endregion



    /// <summary>
    /// Runs one detection pass on the thread pool: frames are fetched until one is usable, fitted
    /// once, and the outcome is stored and signalled. Each pass signals at most once and then ends,
    /// so GetDetectedImage starts one per call.
    /// </summary>
    void GetAnotherDetection(IResultHandler resHandler)
    {
      System.Action action = null;

      Task.Run(async () =>
      {
        try
        {
          while (true)
          {
            Logger.Print("Detection RequestedImage");

            _image = (await _imageCapture.GetCapturedImage(resHandler)).ImageData;

            Logger.Print("Detection ReceivedImage");

            // Null frames and frames taken while the camera is focusing are skipped and the next
            // frame is fetched.
            if (_image == null || _imageCapture.IsFocusing)
              continue;

            // The measured time covers the fit and posting the overlay update; the Reset after
            // reading keeps each pass's time separate.
            _stopwatch.Start();

            var res = _dalrebexFitter.Run(_image,ref _currentHomography);



            // Runs later on the main thread, so it draws whatever _currentHomography and the
            // fitter hold by then.
            action = () =>
            {
              if (_overlayView != null)
              {
                if (!_offsetSet)
                {
                  // Width and height are swapped to match the 90 degree rotation in OnDraw: a 1080
                  // by 1920 overlay over a 400 by 200 model gives scales 1920 / 400 = 4.8 and 1080
                  // / 200 = 5.4.
                  float imageScaleW = (float)_overlayView.Height / _prevWidth;
                  float imageScaleH = (float)_overlayView.Width / _prevHeight;

                  _overlayView.SetOffsets(0, 0, imageScaleW, imageScaleH, _initialHomography);
                  _offsetSet = true;
                }

                // Finished and Abort null the fitter, so an update queued after them draws nothing
                // new.
                if (_dalrebexFitter != null)
                {
                  _overlayView.SetBestHomography(_currentHomography, _dalrebexFitter.ClosestEdges, _analysisAgent.ResultDALREBEX, _analysisAgent.FaultyStrips);
                }

              }

            };

            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);


            _stopwatch.Stop();

            long timePerFrame = _stopwatch.ElapsedMilliseconds;
            Logger.Print("Time per Frame = " + timePerFrame);
            _stopwatch.Reset();

            _latestImage = _image;

            // Finished and Abort take this lock: a pass that ends after them leaves the result alone,
            // which is being saved by then.
            lock (_passLock)
            {
              // Stopped while fitting: the pass ends without storing results or completing _tcs.
              if (!_started)
                break;

            // Only success sets a homography and marks the frame valid; success and
            // ExhaustedMaxReInits both add a time-stamped entry and the frame time to the current
            // result.
            if (res == EResultDALREBEX.Success)
            {
              _homography = _currentHomography;
              _latestImageValid = true;
              _resultHandler.CurrentResult.TimeStampInfo.DALREBEXStory.Add(new KeyValuePair<EResultDALREBEX, TimeSpan>(EResultDALREBEX.Success, _resultHandler.CurrentResult.TimeStampInfo.Stopwatch.Elapsed));
              _resultHandler.CurrentResult.TimeStampInfo.IterationTimes.Add(timePerFrame);

            }
            else if (res == EResultDALREBEX.ExhaustedMaxReInits)
            {
              _resultHandler.CurrentResult.TimeStampInfo.DALREBEXStory.Add(new KeyValuePair<EResultDALREBEX, TimeSpan>(EResultDALREBEX.ExhaustedMaxReInits, _resultHandler.CurrentResult.TimeStampInfo.Stopwatch.Elapsed));
              _resultHandler.CurrentResult.TimeStampInfo.IterationTimes.Add(timePerFrame);
              _homography = null;
              _latestImageValid = false;
              _analysisAgent.ResultDALREBEX = EResultDALREBEX.ExhaustedMaxReInits;
            }
            else
            {
              // Any other outcome clears the homography and sets the agent's result back to
              // Unknown, without recording anything.
              _homography = null;
              _latestImageValid = false;
              _analysisAgent.ResultDALREBEX = EResultDALREBEX.Unknown;
            }
            }

            // Every strip is set back to StripCheck after each pass, before the caller is
            // signalled.
            if(_analysisAgent.FaultyStrips != null)
            {
              for (int i = 0; i < _analysisAgent.FaultyStrips.Length; ++i)
              {
                _analysisAgent.FaultyStrips[i] = FaultyStrip.StripCheck;
              }
            }
              

            // Completes _tcs through the handler added in the constructor.
            newDetectedImage(this, null);
            break;
          }
        }
        catch (OperationCanceledException)
        {


        }
      }, _cts.Token);
    }


    /// <summary>
    /// Lays the overlay over the camera preview; nativeView is the preview's layout.
    /// </summary>
    public void RegisterOverlayView(object nativeView)
    {
      // The overlay keeps the handler held at this moment, so it has a point model only if
      // GetDetectedImage has already run.
      var layout = (global::Android.Views.ViewGroup)nativeView;
      _overlayView = new OverlayView(layout.Context, _resultHandler);
      layout.AddView(_overlayView);
    }

    public void DisposeOverlayView()
    {
      // The detection update checks _overlayView for null, so after this no further transforms are
      // sent.
      if (_overlayView != null)
      {
        _overlayView.Dispose();
        _overlayView = null;
      }
    }
  }



  /// <summary>
  /// Draws the fitted point model and per-strip icons over the camera preview.
  /// </summary>
  public class OverlayView : global::Android.Views.SurfaceView 
  {
    float _xOffset;
    float _yOffset;
    /// <summary>
    /// Scales stay at 1 until SetOffsets supplies the overlay-to-model ratio.
    /// </summary>
    float _imageScaleW = 1f;
    float _imageScaleH = 1f;
    Matrix _plotTransform;
    List<Point2D> _plotBestEdges;
    EResultDALREBEX _resDALREBEX;
    global::Android.Graphics.Paint _paint = new global::Android.Graphics.Paint();
    static string TAG = "ScanOverlay";
    IResultHandler _resultHandler;
    global::Android.Graphics.Bitmap _dangerImg;
    global::Android.Graphics.Bitmap _doneImg;
    FaultyStrip[] _faultyStrips;
    float _densityScreen;
    /// <summary>
    /// Read once from the resource proxy with false passed as default; gates the done icon.
    /// </summary>
    bool _showDoneImage;

    public OverlayView(Android.Content.Context context, IResultHandler resultHandler) : base(context)
    {
      _densityScreen = Resources.DisplayMetrics.Density;
      // Two density-independent pixels wide, which sets the size of each drawn point.
      _paint.StrokeWidth = 2 * _densityScreen;
      SetWillNotDraw(false);
      _resultHandler = resultHandler;
      _dangerImg = global::Android.Graphics.BitmapFactory.DecodeResource(Resources, Resource.Drawable.danger);
      _doneImg = global::Android.Graphics.BitmapFactory.DecodeResource(Resources, Resource.Drawable.done);
      _showDoneImage = Soltenor.ResolveFirst<IResourceProxy>().GetResource("ShowDetectorDoneImage", false);
     
    }
    public OverlayView(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }


    public void SetOffsets(int xOffset, int yOffset, float scaleW, float scaleH, Matrix initialTransform)
    {
      _xOffset = xOffset;
      _yOffset = yOffset;
      _imageScaleW = scaleW;
      _imageScaleH = scaleH;
      _plotTransform = initialTransform;
      PostInvalidate();
    }

    public void SetBestHomography(Matrix bestHomography, List<Point2D> bestEdges, EResultDALREBEX resDALREBEX, FaultyStrip[] faultyStrips)
    {
      _resDALREBEX = resDALREBEX;
      _plotTransform = bestHomography;
      _plotBestEdges = bestEdges; 
      _faultyStrips = faultyStrips;
      Invalidate();
    }



    protected override void OnDraw(global::Android.Graphics.Canvas canvas)
    {

      // Nothing is drawn until a transform arrives from SetOffsets or SetBestHomography.
      if (_plotTransform != null)
      {
        // Translating by the width and rotating 90 degrees maps model point (x, y) to screen
        // (width - y, x), so model x runs down a portrait screen.
        canvas.Translate(canvas.Width, 0);
        canvas.Rotate(90);

        global::Android.Util.Log.Debug(TAG, "onDraw with " + canvas.Width + "x" + canvas.Height);

        int nrPoints = _resultHandler.PointModel.PointCollection.Count;

        double[] point = new double[3];
        float[] tmpPt;
        for (int i = 0; i < nrPoints; ++i)
        {
          tmpPt = _resultHandler.PointModel.PointCollection[i].Point;
          point[0] = tmpPt[0];
          point[1] = tmpPt[1];
          point[2] = 1;

          Matrix plotPoint = new Matrix(point, 3);
          // Homogeneous projection: [x, y, 1] times the 3x3 transform, then divided by the third
          // entry; a result of [200, 100, 2] plots at (100, 50).
          Matrix scaled = _plotTransform * plotPoint;

          double plotX = scaled[0, 0] / scaled[2, 0];
          double plotY = scaled[1, 0] / scaled[2, 0];

          // All points share one color: green for Success, yellow for ExhaustedMaxReInits, red
          // otherwise.
          if (_resDALREBEX == EResultDALREBEX.Success)
            _paint.Color = global::Android.Graphics.Color.Green;
          else if (_resDALREBEX == EResultDALREBEX.ExhaustedMaxReInits)
            _paint.Color = global::Android.Graphics.Color.Yellow;
          else
            _paint.Color = global::Android.Graphics.Color.Red;

          // Rounded to the nearest model pixel before scaling, so 99.6 becomes 100 and with scale
          // 4.8 lands at 480.
          canvas.DrawPoint((float)(Math.Floor(plotX + 0.5) * _imageScaleW) + _xOffset,
                            (float)(Math.Floor(plotY + 0.5) * _imageScaleH) + _yOffset, _paint);
        }

        if (_faultyStrips != null)
        {
          // Strip i uses entry i of StripInfoCollection, so that collection needs at least as many
          // entries as _faultyStrips.
          for (int i = 0; i < _faultyStrips.Length; ++i)
          {
            point[0] = _resultHandler.PointModel.StripInfoCollection[i].StripCorners[0][0];
            point[1] = _resultHandler.PointModel.StripInfoCollection[i].StripCorners[0][1];
            point[2] = 1;

            Matrix plotPoint = new Matrix(point, 3);
            Matrix scaled = _plotTransform * plotPoint;

            double plotX = scaled[0, 0] / scaled[2, 0];
            double plotY = scaled[1, 0] / scaled[2, 0];

            int left = (int)(_imageScaleW * (float)Math.Floor(plotX + 0.5) + _xOffset);
            int top = (int)(_imageScaleH * (float)Math.Floor(plotY + 0.5) + _yOffset);
            // The icon is a 30 density-independent pixel square whose top-left corner sits on the
            // strip's first corner.
            int right = (int)(left + 30 * _densityScreen);
            int bottom = (int)(top + 30 * _densityScreen);
            global::Android.Graphics.Rect destination = new global::Android.Graphics.Rect(left, top, right, bottom);

            // Icons are drawn at 204 of 255 alpha.
            _paint.Alpha = 204;

            if (_faultyStrips[i] == FaultyStrip.AbortTest) 
            {
              canvas.DrawBitmap(_dangerImg, null, destination, _paint);
            }

            // The done icon appears only when ShowDetectorDoneImage is enabled; StripCheck draws
            // nothing.
            if (_faultyStrips[i] == FaultyStrip.StripDone && _showDoneImage)
            {
              canvas.DrawBitmap(_doneImg, null, destination, _paint);
            }
            
          }
        }
      }
    }
  }
}
