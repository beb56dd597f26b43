/*
 * Supplies the Android hooks of PointModelFitterBase, whose steps are driven from the base class.
 * It decodes dataset PNGs into EvrimexImage, keeps the previous luminance frame and tracks FAST
 * corners into the current frame with pyramidal LK to update a homography. It also runs the
 * distance transform through RenderScript-backed filters and refines the homography through a
 * native op fed by direct NIO buffers. Model points are copied into native memory at construction
 * and again in ResetAcceleratedComponents, while the distance map and parameters are copied in on
 * every UpdateHomography call. Plotting and saving read _currentBitmap, OptimalH and fit state
 * left by earlier steps.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

using Android.Graphics;
using Android.Renderscripts;
using Android.Content;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Features2D;
using Emgu.CV.CvEnum;

using D = System.Double;
using PointF = System.Drawing.PointF;
using Bitmap = Android.Graphics.Bitmap;
using Matrix = JalmeTix.Imaging.Algebra.Matrix;

using JalmeTix.Imaging.Logging;
using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.PointModel;

namespace JalmeTix.Imaging.Android
{
    public class PointModelFitter : PointModelFitterBase
    {
        /// <summary>
        /// Direct native-order buffer holding one int per pixel of Size, refilled from _distMap
        /// before each refinement.
        /// </summary>
        Java.Nio.IntBuffer _distMapBuffer;
        /// <summary>
        /// 64 bytes, room for eight doubles: the homography parameters passed to the native op and
        /// read back after it.
        /// </summary>
        Java.Nio.DoubleBuffer _paramsBuffer;
        /// <summary>
        /// Model point coordinates laid out as all x values followed by all y values.
        /// </summary>
        Java.Nio.DoubleBuffer _dataPtsBuffer;

        /// <summary>
        /// Shared by every timed stage in Track, with Start, Stop and Reset around each one so the
        /// timings don't accumulate.
        /// </summary>
        System.Diagnostics.Stopwatch _stopwatch;

        /// <summary>
        /// Stores the current bitmap on which the fitter would be optimising on.
        /// </summary>
        Bitmap _currentBitmap;

        Context _ctx;
        RenderScript _rs;
        /// <summary>
        /// The RenderScript ops are sized to the ROI, while the pixel buffers below are sized to
        /// Size.
        /// </summary>
        RsImageOp _rsImgOp;
        LMNDKOp _lmFitOp;
        DistTransformOp _distTransfOp;
        ImageFilters _imgFilters;

        /// <summary>
        /// _lastGray is the frame that corners are tracked from; while it is null, Track leaves the
        /// homography untouched.
        /// </summary>
        Image<Gray, Byte> _currentGray, _lastGray;

        /// <summary>
        /// _sizeFeatures is the number of corners used in the current Track call, and
        /// _maxSizeFeatures is its cap.
        /// </summary>
        int _sizeFeatures, _maxSizeFeatures;
        double _qualityLvl;
        double _minDistance;
        /// <summary>
        /// Minimum fraction of RANSAC inliers among tracked points needed before the tracker
        /// homography is applied.
        /// </summary>
        double _inlierTrackPercentage;
        PointF[] _prevFeaturePoints;
        PointF[] _curFeaturePoints;
        Size _winSize;
        MCvTermCriteria _criteria;
        Byte[] _status;
        float[] _trackerError;

        /// <summary>
        /// FAST detector with threshold 10, non-maximum suppression on and the 9/16 pattern.
        /// </summary>
        FastDetector _featDetector;

        public PointModelFitter(Context ctx, ImageBasics.Size size, float dMax, int minInliers, double maxNormError, float[] prob, Model model, ForestClassifier forestClf, EModeDALREBEX eModeDALREBEX, ILogger logger = null)
            : base(size, dMax, minInliers, maxNormError, prob, model, forestClf, eModeDALREBEX, logger)
        {
            _ctx = ctx;

            _rs = RenderScript.Create(_ctx);
            _rsImgOp = new RsImageOp(_rs, _roi.W, _roi.H);
            _lmFitOp = new LMNDKOp();
            _distTransfOp = new DistTransformOp(_rs, _roi.W, _roi.H);
            _imgFilters = new ImageFilters(_rsImgOp, _distTransfOp);

            _currentGray = null;
            _lastGray = null;

            // Initialise tracker parameters.
            _sizeFeatures = 200;
            // Record maxSizeFeatures so that _sizeFeatures can be modified for adaptive tracking.
            _maxSizeFeatures = _sizeFeatures;
            _qualityLvl = 0.01;
            _minDistance = 5.0;
            _inlierTrackPercentage = 0.5;
            _prevFeaturePoints = new PointF[_sizeFeatures];
            // 9x9 LK search window; the criteria stop LK after at most 5 iterations.
            _winSize = new Size(9, 9);
            _criteria = new MCvTermCriteria(5);

            // Four bytes per int: a 640x480 Size gives 1,228,800 bytes holding 307,200 pixels.
            _distMapBuffer = Java.Nio.ByteBuffer.AllocateDirect(Size.Width * Size.Height * 4).Order(Java.Nio.ByteOrder.NativeOrder()).AsIntBuffer();
            _paramsBuffer = Java.Nio.ByteBuffer.AllocateDirect(64).Order(Java.Nio.ByteOrder.NativeOrder()).AsDoubleBuffer();
            // Two doubles per model point, so 50 points give 800 bytes.
            _dataPtsBuffer = Java.Nio.ByteBuffer.AllocateDirect(_numPointsModel * 2 * sizeof(double)).Order(Java.Nio.ByteOrder.NativeOrder()).AsDoubleBuffer();
            double[] dataPts = new double[_numPointsModel * 2];
            // Planar layout: with 3 points, dataPts becomes [x0, x1, x2, y0, y1, y2].
            for (int j = 0; j < _numPointsModel; j++)
            {
                dataPts[j] = _dataPoints[0][j];
                dataPts[_numPointsModel + j] = _dataPoints[1][j];
            }

            // GetDirectBufferAddress needs a direct buffer, so anything else is rejected before
            // the raw copy.
            if (!_dataPtsBuffer.IsDirect)
            {
                throw new ArgumentException("LM NIO Buffer is not direct!");
            }

            IntPtr regionPointer = _dataPtsBuffer.GetDirectBufferAddress();
            // Copies 2 * _numPointsModel doubles straight into the buffer's native memory.
            System.Runtime.InteropServices.Marshal.Copy(dataPts, 0, regionPointer, _numPointsModel*2);

            _stopwatch = new Stopwatch();
            _featDetector = new FastDetector(10, true, FastDetector.DetectorType.Type9_16);
        }

        /// <summary>
        /// Rebuilds the native ops and buffers for the current _roi and Size, reusing the existing
        /// RenderScript context. It repeats the constructor's steps, so the model points are copied
        /// again.
        /// </summary>
        protected override void ResetAcceleratedComponents()
        {
            _rsImgOp = null;
            _lmFitOp = null;
            _distTransfOp = null;
            _imgFilters = null;

            _rsImgOp = new RsImageOp(_rs, _roi.W, _roi.H);
            _lmFitOp = new LMNDKOp();
            _distTransfOp = new DistTransformOp(_rs, _roi.W, _roi.H);
            _imgFilters = new ImageFilters(_rsImgOp, _distTransfOp);

            _distMapBuffer = Java.Nio.ByteBuffer.AllocateDirect(Size.Width * Size.Height * 4).Order(Java.Nio.ByteOrder.NativeOrder()).AsIntBuffer();
            _paramsBuffer = Java.Nio.ByteBuffer.AllocateDirect(64).Order(Java.Nio.ByteOrder.NativeOrder()).AsDoubleBuffer();
            _dataPtsBuffer = Java.Nio.ByteBuffer.AllocateDirect(_numPointsModel * 2 * sizeof(double)).Order(Java.Nio.ByteOrder.NativeOrder()).AsDoubleBuffer();
            double[] dataPts = new double[_numPointsModel * 2];
            for (int j = 0; j < _numPointsModel; j++)
            {
                dataPts[j] = _dataPoints[0][j];
                dataPts[_numPointsModel + j] = _dataPoints[1][j];
            }

            if (!_dataPtsBuffer.IsDirect)
            {
                throw new ArgumentException("LM NIO Buffer is not direct!");
            }

            IntPtr regionPointer = _dataPtsBuffer.GetDirectBufferAddress();
            System.Runtime.InteropServices.Marshal.Copy(dataPts, 0, regionPointer, _numPointsModel * 2);
        }

        /// <summary>
        /// Refines H in place. The first two columns are divided by _scaleModel and H[2,2] is left
        /// out, giving eight parameters, which are scaled back after the native iteration. With
        /// _scaleModel = 2 and H[0,0] = 4, the parameter is 2, and a refined 2.1 comes back as 4.2.
        /// </summary>
        protected override void UpdateHomography(Matrix H)
        {
            double[] Hparams = new double[] {
               H[0, 0] / _scaleModel, H[0, 1] / _scaleModel, H[0, 2],
               H[1, 0] / _scaleModel, H[1, 1] / _scaleModel, H[1, 2],
               H[2, 0] / _scaleModel, H[2, 1] / _scaleModel
            };

            // Prepares the op for eight parameters over the model point buffer and the ROI
            // dimensions; it is called before Iterate on each refinement.
            _lmFitOp.Initiate(Hparams.Length, _dataPtsBuffer, _numPointsModel, _roi.W, _roi.H, 0.0001);

            if (!_distMapBuffer.IsDirect || !_paramsBuffer.IsDirect)
            {
                throw new ArgumentException("LM NIO Buffer is not direct!");
            }

            IntPtr regionPointer_DistMap = _distMapBuffer.GetDirectBufferAddress();
            // Copies Size.Width * Size.Height ints, which is exactly the capacity allocated for
            // _distMapBuffer.
            System.Runtime.InteropServices.Marshal.Copy(_distMap, 0, regionPointer_DistMap, Size.Width * Size.Height );

            IntPtr regionPointer_params = _paramsBuffer.GetDirectBufferAddress();
            System.Runtime.InteropServices.Marshal.Copy(Hparams, 0, regionPointer_params, Hparams.Length);

            _lmFitOp.Iterate(_distMapBuffer, _paramsBuffer);

            // Reads the parameters back from _paramsBuffer after Iterate has used it.
            System.Runtime.InteropServices.Marshal.Copy(_paramsBuffer.GetDirectBufferAddress(), Hparams, 0, Hparams.Length);

            // compute new H matrix.
            H[0, 0] = Hparams[0] * _scaleModel;
            H[0, 1] = Hparams[1] * _scaleModel;
            H[0, 2] = Hparams[2];
            H[1, 0] = Hparams[3] * _scaleModel;
            H[1, 1] = Hparams[4] * _scaleModel;
            H[1, 2] = Hparams[5];
            H[2, 0] = Hparams[6] * _scaleModel;
            H[2, 1] = Hparams[7] * _scaleModel;
            // The bottom-right entry was not a parameter, so it is reset to 1.
            H[2, 2] = 1.0F;

        }

        protected override void SetAsPlatformImage(ImageBasics.EvrimexImageBase image)
        {
            // If the image is not an EvrimexImage, _image becomes null.
            _image = image as EvrimexImage;
        }
        
        /// <summary>
        /// Does nothing until a previous gray frame with corners exists. Otherwise it estimates the
        /// inter-frame homography from FAST corners tracked with pyramidal LK and left-multiplies it
        /// onto currentHomography.
        /// </summary>
        protected override void Track(ref Matrix currentHomography)
        {
            if(_lastGray != null)
            {
                _stopwatch.Start();
                // Corners come from the previous frame, because LK tracks them from _lastGray into
                // _currentGray.
                List<MKeyPoint> keypoints = _featDetector.Detect(_lastGray).ToList();
                int numKeypoints = keypoints.Count;
                // With no keypoints (a textureless frame) there is nothing to track, and homography
                // estimation throws on empty point arrays, so the homography is left unchanged.
                if (numKeypoints == 0)
                {
                    _stopwatch.Reset();
                    return;
                }

                // Uses at most _maxSizeFeatures points, keeping the strongest responses.
                if( numKeypoints < _maxSizeFeatures )
                {
                    _sizeFeatures = numKeypoints;
                }
                else
                {
                    _sizeFeatures = _maxSizeFeatures;
                }
                // Reallocated on every call so its length equals _sizeFeatures, which also sizes
                // the RANSAC mask.
                _prevFeaturePoints = new PointF[_sizeFeatures];

                // With 350 corners and a cap of 200, the 200 highest responses are kept; with 120
                // corners, all 120 are used.
                List<MKeyPoint> keypointsSorted = keypoints.OrderByDescending(o => o.Response).ToList();
                for (int i = 0; i < _sizeFeatures; i++)
                {
                    _prevFeaturePoints[i] = keypointsSorted[i].Point;
                }

                _stopwatch.Stop();
                if (_logger != null)
                    _logger.Log(this.ToString(), "[Time Track() FeatureFinding = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
                _stopwatch.Reset();

                _stopwatch.Start();
                // Wraps the current frame's luminance bytes at ROI size; _lastGray is not replaced
                // here but through SetLastGrayImage.
                _currentGray = new Image<Gray, Byte>(_roi.W, _roi.H);
                _currentGray.Bytes = (_image as EvrimexImage).LuminanceArray;
                _stopwatch.Stop();
                if (_logger != null)
                    _logger.Log(this.ToString(), "[Time Track() Setting Current Image<Gray, byte> = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
                _stopwatch.Reset();

                _stopwatch.Start();
                // Pyramid depth 3; _curFeaturePoints receives each point's tracked position, in
                // the same order as _prevFeaturePoints.
                CvInvoke.CalcOpticalFlowPyrLK(
                    _lastGray,
                    _currentGray,
                    _prevFeaturePoints,
                    _winSize,
                    3,
                    _criteria,
                    out _curFeaturePoints,
                    out _status,
                    out _trackerError
                    );
                _stopwatch.Stop();
                if (_logger != null)
                    _logger.Log(this.ToString(), "[Time Track() PyrLK = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
                _stopwatch.Reset();

                _stopwatch.Start();
                // One mask row per point, which RANSAC with a 2-pixel reprojection threshold marks
                // nonzero for inliers.
                Emgu.CV.Matrix<byte> mask = new Emgu.CV.Matrix<byte>(_sizeFeatures, 1);
                Emgu.CV.Matrix<double> H = new Emgu.CV.Matrix<double>(3, 3);
                CvInvoke.FindHomography(_prevFeaturePoints, _curFeaturePoints,
                        HomographyMethod.Ransac,
                        2,
                        mask).CopyTo(H);
                _stopwatch.Stop();
                if (_logger != null)
                {
                    _logger.Log(this.ToString(), mask.GetCol(0).Sum + ", " + _sizeFeatures + ", " + mask.GetCol(0).Sum / _sizeFeatures);
                    _logger.Log(this.ToString(), "[Time Track() cvFindHomography = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
                }
                _stopwatch.Reset();

                _stopwatch.Start();
                Matrix H_track = new Matrix(3, 3);

                // With 120 inliers out of 200 points the ratio is 0.6, so H is used; with 80 out
                // of 200 it is 0.4, so identity is used instead.
                if (H == null || mask.GetCol(0).Sum / _sizeFeatures < _inlierTrackPercentage)
                {
                    System.Console.WriteLine("**** Ignoring tracker data ****");
                    H_track = Matrix.Identity(3, 3);
                }
                else
                {
                    H_track[0, 0] = H[0, 0];
                    H_track[0, 1] = H[0, 1];
                    H_track[0, 2] = H[0, 2];
                    H_track[1, 0] = H[1, 0];
                    H_track[1, 1] = H[1, 1];
                    H_track[1, 2] = H[1, 2];
                    H_track[2, 0] = H[2, 0];
                    H_track[2, 1] = H[2, 1];
                    H_track[2, 2] = H[2, 2];
                }

                // Left-multiplying carries the previous estimate into the current frame; with the
                // identity it stays unchanged.
                currentHomography = H_track * currentHomography;

                _stopwatch.Stop();
                if (_logger != null)
                    _logger.Log(this.ToString(), "[Time Track() SetHomography = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
                _stopwatch.Reset();
            }
        }
        
        protected override void GetDistanceTransform()
        {
            // Fills _distMap, _gradX and _gradY from _image using _threshL and _threshH;
            // UpdateHomography later copies _distMap to native memory.
            _imgFilters.DistanceTransform(_image, _threshL, _threshH, _distMap, _gradX, _gradY);
        }

        /// <summary>
        /// Passing true records the current image's luminance as the next tracking source; passing
        /// false makes the next Track call do nothing.
        /// </summary>
        protected override void SetLastGrayImage(bool isToSet)
        {
            if(isToSet)
            {
                _lastGray = new Image<Gray, Byte>(_roi.W, _roi.H);
                _lastGray.Bytes = (_image as EvrimexImage).LuminanceArray;
            }
            else
            {
                _lastGray = null;
            }
        }

        protected override string[] SortDatasetImageFiles(string pathDataset)
        {
            var files = System.IO.Directory.GetFiles(pathDataset, "*.png");
            // Uses the default string comparison, so unpadded numbers order as text: frame_10.png
            // comes before frame_2.png.
            Array.Sort(files);
            return files;
        }
        
        protected override void WrapToEvrimexImage(string imageFilename)
        {
            var factoryOptions = new BitmapFactory.Options();
            // Disabling InScaled keeps the decoded bitmap at the file's pixel size; the bitmap is
            // kept for PlotPointModel.
            factoryOptions.InScaled = false;

            _currentBitmap = BitmapFactory.DecodeFile(imageFilename, factoryOptions);
            _image = new EvrimexImage(_currentBitmap, _roi, Size.Width, Size.Height);
        }

        protected override void ReadHomographyFile(string imageFilename)
        {
            // Drops the last four characters of the path and appends ".homography", so
            // img/0001.png reads img/0001.homography; values are space-separated in row-major
            // order.
            List<String> listValue = File.ReadAllText(imageFilename.Remove(imageFilename.Length - 4) + ".homography")
                                         .Split(' ').ToList<String>();

            // Only the first RowDimension * ColumnDimension tokens are parsed, so the trailing
            // space and newline written by PrintHomographyToFile are ignored.
            for (int i = 0; i < _T.RowDimension; i++)
            {
                for (int j = 0; j < _T.ColumnDimension; j++)
                {
                    _T[i, j] = double.Parse(listValue[i * _T.ColumnDimension + j], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The status line is appended to pathStatusFile, and the homography is written beside
        /// outputImageFilename.
        /// </summary>
        protected override void SaveOutputData(string imageFilename, EResultDALREBEX dalrebexFit, string pathStatusFile, string outputImageFilename)
        {
            PrintStatusToFile(imageFilename, dalrebexFit, pathStatusFile);
            PrintHomographyToFile(outputImageFilename);
        }

        protected override void SaveResultImage(bool hasResult, string outFilename)
        {
            var outBitmap = PlotPointModel(hasResult);

            // IO errors while writing are caught and ignored, so the caller is not told whether
            // the PNG was saved.
            try
            {
                var outputStream = new FileStream(outFilename, FileMode.OpenOrCreate);
                outBitmap.Compress(Bitmap.CompressFormat.Png, 100, outputStream);
                outputStream.Flush();
                outputStream.Close();
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Copies _currentBitmap into a new bitmap and returns only that copy when there is no
        /// result. Otherwise it draws model points mapped through OptimalH in red and closest edges
        /// in blue, plus a red square when _resFitted is Tracked.
        /// </summary>
        private Bitmap PlotPointModel(bool hasResult)
        {
            var numPoints = _numPointsModel;

            var homogeneousPoint = new double[3];
            float[] p;
            var bitmap = Bitmap.CreateBitmap(_currentBitmap.Width, _currentBitmap.Height, _currentBitmap.GetConfig());
            var canvas = new Canvas(bitmap);
            var paint = new global::Android.Graphics.Paint();
            canvas.DrawBitmap(_currentBitmap, new global::Android.Graphics.Rect(0, 0, _currentBitmap.Width, _currentBitmap.Height), new global::Android.Graphics.Rect(0, 0, bitmap.Width, bitmap.Height), null);

            if (!hasResult)
            {
                return bitmap;
            }

            for (var i = 0; i < numPoints; i++)
            {
                p = _model.PointCollection[i].Point;
                homogeneousPoint[0] = p[0]; homogeneousPoint[1] = p[1]; homogeneousPoint[2] = 1.0F;

                var pointVector = new Matrix(homogeneousPoint, 3);
                var xformedPoint = OptimalH * pointVector;
                // Divides by the third coordinate to leave homogeneous form: (200, 100, 2) maps to
                // (100, 50).
                D x = xformedPoint[0, 0] / xformedPoint[2, 0];
                D y = xformedPoint[1, 0] / xformedPoint[2, 0];

                paint.Color = global::Android.Graphics.Color.Red;
                // Rounds to the nearest pixel and fills a 1x1 square there, so x = 12.6 is drawn
                // at 13.
                canvas.DrawRect((float)Math.Floor(x + 0.5), (float)Math.Floor(y + 0.5),
                                (float)Math.Floor(x + 0.5) + 1.0f, (float)Math.Floor(y + 0.5) + 1.0f, paint);
            }

            paint.Color = global::Android.Graphics.Color.Blue;
            if (ClosestEdges != null)
            {
                for (var i = 0; i < ClosestEdges.Count; i++)
                {
                    if (ClosestEdges[i] != null)
                    {
                        canvas.DrawRect(ClosestEdges[i].X, ClosestEdges[i].Y,
                                        ClosestEdges[i].X + 1.0f, ClosestEdges[i].Y + 1.0f, paint);
                    }
                }
            }

            // The corner marker tests _resFitted, not the result passed to PrintStatusToFile.
            var pass = _resFitted == EResultDALREBEX.Tracked;
            if (pass)
            {
                paint.Color = global::Android.Graphics.Color.Red;
                paint.SetStyle(global::Android.Graphics.Paint.Style.Fill);
                canvas.DrawRect(10.0f, 10.0f, 30.0f, 30.0f, paint);
            }
            return bitmap;
        }

        private void PrintStatusToFile(string filepath, EResultDALREBEX fitResult, string statusPath)
        {
            using (var statusFile = File.AppendText(statusPath))
            {
                var pass = fitResult == EResultDALREBEX.Fitted ? 1 : 0;
                // Splits on '/' only, so the file name is everything after the last forward slash.
                var file = filepath.Split('/')[filepath.Split('/').Length - 1];
                statusFile.Write("./" + Directory.GetParent(filepath).Name + "/" + file + " " + pass);

                var length = InlierState.Count;
                for (var i = 0; i < length; i++)
                {
                    statusFile.Write(" " + InlierState[i]);
                }

                statusFile.WriteLine();
            }
        }

        private void PrintHomographyToFile(string filepath)
        {
            // Uses the same extension replacement as ReadHomographyFile, so the two files pair up.
            string path = filepath.Remove(filepath.Length - 4) + ".homography";
            // Clear previous file by writing empty string.
            File.WriteAllText(path, string.Empty);

            using (var homographyFile = File.AppendText(path))
            {
                for (var i = 0; i < OptimalH.RowDimension; i++)
                {
                    for (var j = 0; j < OptimalH.ColumnDimension; j++)
                    {
                        // Written with the invariant culture, as ReadHomographyFile parses it.
                        homographyFile.Write(OptimalH[i, j].ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
                    }
                }
                // All nine values, each followed by a space, end up on a single line.
                homographyFile.WriteLine();
            }
        }
    }
}
