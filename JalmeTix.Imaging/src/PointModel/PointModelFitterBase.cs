/*
 * Fits a 2D point model, whose points carry normals, to image edges through a 3x3 projective
 * transform, with subclasses supplying image conversion, tracking, the distance map and output.
 * For each image, Run and RunDataset convert the image, track, build the distance and gradient
 * buffers, and then call Fit. Fit projects every model point, searches along its projected normal
 * for an edge pixel whose gradient lines up with that normal, and back-projects the chosen edges
 * to measure squared errors. It then grades the result either with the forest classifier or by
 * inlier count. ClosestEdges and InlierState get one entry per model point, and the distance map
 * and gradients are read in row-major order, y * width + x.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JalmeTix.Imaging.Logging;
using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.ImageBasics;
using JalmeTix.Imaging.Geometry;




namespace JalmeTix.Imaging.PointModel
{
	public abstract class PointModelFitterBase
	{
		#region Fields     
		
		/// <summary>
		/// Optional; every log call checks it for null first.
		/// </summary>
		protected ILogger _logger;

		/// <summary>
		/// Reused for each timed step in Run and RunDataset and reset after each one, so every
		/// logged time covers only that step.
		/// </summary>
		private Stopwatch _stopwatch;

		/// <summary>
		/// Kept apart from _stopwatch because Fit times its own sub-steps while the outer stopwatch
		/// is still running around the whole Fit call.
		/// </summary>
		private Stopwatch _stopwatchFit;

		#region DALREBEX Variables
		protected EvrimexImageBase _image;

		protected int _threshL;

		protected int _threshH;

		/// <summary>
		/// Working transform in RunDataset, carried from one image to the next and replaced by
		/// _restartT after a failed fit.
		/// </summary>
		protected Matrix _T;

		/// <summary>
		/// Copy of the initial transform, restored whenever a fit fails.
		/// </summary>
		protected Matrix _restartT;

		protected Matrix _previousT;

		protected ROI _roi;

		/// <summary>
		/// Distance threshold; its square is what gets compared, both against each point's squared
		/// error and, in classifier mode, against the mean squared error.
		/// </summary>
		protected float _dMax;

		private float _dMaxSquared;

		protected int _minInliers;

		/// <summary>
		/// Maximum angle between the projected normal and the image gradient; it is passed to
		/// Math.Cos, so it is in radians.
		/// </summary>
		protected double _maxNormError;

		protected int _numPointsModel;

		/// <summary>
		/// Model coordinates multiplied by _scaleModel, stored as the rows { X, Y }.
		/// </summary>
		protected float[][] _dataPoints;

		protected float _scaleModel;      

		/// <summary>
		/// Enlarges the initial transform beyond the scale that fits the model into half the image;
		/// it must be set before GetInitialTransform runs.
		/// </summary>
		private double _scaleHInit;      

		/// <summary>
		/// One squared error for each model point that has a closest edge, so its indices do not
		/// match model point indices.
		/// </summary>
		private List<float> _curErrors;

		#endregion



		#region Environmental Variables

		/// <summary>
		/// A zero entry marks an edge pixel; a nonzero value also sets how far DetermineEdges steps
		/// along the normal.
		/// </summary>
		protected int[] _distMap;

		protected float[] _gradX;

		protected float[] _gradY;

		#endregion



		protected EModeDALREBEX _eModeDALREBEX;

		protected ForestClassifier _forestClf;

		protected Model _model;

		/// <summary>
		/// Classifier probability at or above which a fit counts as EFit.
		/// </summary>
		protected float _maxProb;

		/// <summary>
		/// A probability strictly between this value and _maxProb gives EMarginalFit.
		/// </summary>
		protected float _minProb;

		/// <summary>
		/// Only RunDataset checks this flag; Run always calls Track.
		/// </summary>
		protected bool _trackerOn;




		protected EResultDALREBEX _resFitted;

		protected float _errorChi2;

		protected int _maxLMIterations;

		#endregion

		#region Properties
		/// <summary>
		/// Setting the size reallocates every buffer and recomputes both _T and _restartT, so any
		/// tracked transform is discarded. ResetAcceleratedComponents runs last, so subclasses see
		/// the new buffers.
		/// </summary>
		public Size Size
		{
			get { return _size; }
			set
			{
				_size = value;
				_roi = new ROI(0, 0, _size.Width, _size.Height);
				_distMap = new int[_size.Width * _size.Height];
				_gradX = new float[_size.Width * _size.Height];
				_gradY = new float[_size.Width * _size.Height];
				_T = GetInitialTransform(_size, _model);
				_restartT = _T.Copy();
				ResetAcceleratedComponents();
			}
		}

		public float MeanSquaredError { get; private set; }

		public int NumInliers { get; private set; }

		/// <summary>
		/// One entry per model point after Fit, null where no edge was accepted.
		/// </summary>
		public List<Point2D> ClosestEdges { get; protected set; }

		/// <summary>
		/// Final transformation
		/// </summary>
		public Matrix OptimalH { get; private set; }

		/// <summary>
		/// One value per model point, 1 if either search candidate was accepted and 0 otherwise;
		/// this array is the classifier's input.
		/// </summary>
		public List<float> InlierState { get; protected set; }

		private Size _size;

		private string _selectionResultsDataset;
		#endregion

		protected abstract void UpdateHomography(Matrix H);

		protected abstract void SetAsPlatformImage(EvrimexImageBase image);

		protected abstract void Track(ref Matrix currentHomography);

		protected abstract void GetDistanceTransform();

		protected abstract void SetLastGrayImage(bool isToSet);

		protected abstract string[] SortDatasetImageFiles(string pathDataset);

		protected abstract void WrapToEvrimexImage(string imageFilename);

		protected abstract void ReadHomographyFile(string imageFilename);

		protected abstract void SaveOutputData(string imageFilename, EResultDALREBEX dalrebexFit, string pathStatusFile, string outputImageFilename);

		protected abstract void SaveResultImage(bool hasResult, string outFilename);

		/// <summary>
		/// Resets all the accelerated components based on the current image size;
		/// </summary>
		protected virtual void ResetAcceleratedComponents()
		{
		}
		
		/// <summary>
		/// prob must hold at least two values: prob[0] is the lower probability bound and prob[1]
		/// the upper one.
		/// </summary>
		protected PointModelFitterBase(Size size, float dMax, int minInliers, double maxNormError, float[] prob, Model model, ForestClassifier forestClf, EModeDALREBEX eModeDALREBEX, ILogger logger)
		{
			_logger = logger;
			_stopwatch = new Stopwatch();
			_stopwatchFit = new Stopwatch();
			_size = size;
			_dMax = dMax;
			_dMaxSquared = _dMax * _dMax;
			_minInliers = minInliers;
			_maxNormError = maxNormError;

			_model = model;
			_forestClf = forestClf;
			_eModeDALREBEX = eModeDALREBEX;
			_maxProb = prob[1];
			_minProb = prob[0];

			// All per-point arrays and lists are sized from this count.
			_numPointsModel = _model.PointCollection.Count;
			ClosestEdges = new List<Point2D>();
			_curErrors = new List<float>();
			InlierState = new List<float>();
			_scaleModel = 0.01f;     

			float[] X = new float[_numPointsModel];
			float[] Y = new float[_numPointsModel];

			for (int i = 0; i < _numPointsModel; i++)
			{
				X[i] = _model.PointCollection[i].Point[0] * _scaleModel;
				Y[i] = _model.PointCollection[i].Point[1] * _scaleModel;
			}

			_dataPoints = new[] { X, Y };

			_roi = new ROI(0, 0, _size.Width, _size.Height);
			_threshL = 20;
			_threshH = 40;
			_distMap = new int[_roi.H * _roi.W];
			_gradX = new float[_roi.H * _roi.W];
			_gradY = new float[_roi.H * _roi.W];
			// Must be assigned before the next line, because GetInitialTransform reads
			// _scaleHInit.
			_scaleHInit = 1.5;
			_T = GetInitialTransform(_size, _model);
			// Keeps the initial transform so that failed fits can restart from it.
			_restartT = _T.Copy();
			_errorChi2 = 0.000001f;
			_maxLMIterations = 100;
			_trackerOn = true;
		}

		/// <summary>
		/// Runs the model point fit algorithm
		/// </summary>
		/// <param name="image">Input <see cref="EvrimexImageBase"/> image</param>
		/// <param name="currentHomography">Current Tracked <see cref="Matrix"/></param>
		/// <returns>the <see cref="EResultDALREBEX"/> result of the fit.</returns>
		public EResultDALREBEX Run(EvrimexImageBase image, ref Matrix currentHomography)
		{
			_stopwatch.Start();
			SetAsPlatformImage(image);
			_stopwatch.Stop();
			if(_logger != null)
				_logger.Log(ToString(), "[Time SetAsPlatformImage = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
			_stopwatch.Reset();

			_stopwatch.Start();
			Track(ref currentHomography);
			_stopwatch.Stop();
			if (_logger != null)
				_logger.Log(ToString(), "[Time Tracker = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
			_stopwatch.Reset();

			_stopwatch.Start();
			GetDistanceTransform();
			_stopwatch.Stop();
			if (_logger != null)
				_logger.Log(ToString(), "[Time Canny+DistTransform = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
			_stopwatch.Reset();

			// Stays null unless Fit reports a result other than ENoFit. Fit sets OptimalH even
			// when it fails, so the result, not OptimalH, decides success.
			Matrix optimalH = null;
			float meanSquaredError = -1;
			_stopwatch.Start();			
			// Fit is passed references to these same fields and assigns them back to themselves.
			_resFitted = Fit(ref currentHomography, ref _distMap,ref _gradX, ref _gradY);			
			_stopwatch.Stop();
			if (_logger != null)
				_logger.Log(ToString(), "[Time Fit = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
			_stopwatch.Reset();

			int numInliers = 0;
			if (_resFitted != EResultDALREBEX.ENoFit)
			{
				optimalH = OptimalH;
				numInliers = NumInliers;
				meanSquaredError = MeanSquaredError;
			}

			_stopwatch.Start();
			if (optimalH != null)
			{
				// On success the caller's homography becomes the fitted one, and SetLastGrayImage
				// gets true.
				currentHomography = optimalH.Copy();
				SetLastGrayImage(true);
				
				if (_logger != null)
					_logger.Log(ToString(), "Fit successful. Num Inliers = " + numInliers + " MeanSquaredError = " + meanSquaredError);
			}
			else
			{
				// On failure the caller's homography is reset to the initial transform and the
				// closest edges are dropped. The method returns before the final timing is logged.
				currentHomography = _restartT.Copy();
				ClosestEdges.Clear();
				SetLastGrayImage(false);

				if(_logger != null)
					_logger.Log(ToString(), "Fit unsuccessful.");
				return EResultDALREBEX.ENoFit;
			}
			_stopwatch.Stop();
			if (_logger != null)
				_logger.Log(ToString(), "[Time After Fit = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
			_stopwatch.Reset();
			return _resFitted;
		}

		/// <summary>
		/// Run function for a dataset of images. This function always runs on
		/// <see cref="EModeDALREBEX.EWarpedFitMode"/> mode
		/// </summary>
		/// <param name="pathDataset"> image dataset path, for ex. Evrimex/Out/dataset_name/per_frame/</param>
		/// <param name="pathResultDataset">output results path for ex. Evrimex/Temp/Out/per_frame_result/dataset_name/</param>
		/// <returns></returns>
		public DatasetDALREBEXResult[] RunDataset(string pathDataset, string pathResultDataset, string pathStatusFile)
		{
			// Used below as a plain string prefix for output file names, so it needs its own
			// trailing separator.
			_selectionResultsDataset = pathResultDataset;
			string[] imgFiles = SortDatasetImageFiles(pathDataset);
			DatasetDALREBEXResult[] datasetResults = new DatasetDALREBEXResult[imgFiles.Length];

			// Each dataset run starts from the initial transform rather than whatever a previous
			// call left behind.
			_T = _restartT.Copy();
			SetLastGrayImage(false);

			// Files are processed from the last sorted name to the first. Results are still stored
			// at index i, so the returned array follows the order of imgFiles.
			for (int i = imgFiles.Length - 1; i >= 0; i--)
			{
				_stopwatch.Start();
				WrapToEvrimexImage(imgFiles[i]);
				_stopwatch.Stop();
				if (_logger != null)
					_logger.Log(ToString(), "[Time WrapToEvrimexImage = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
				_stopwatch.Reset();

				_stopwatch.Start();
				if (_trackerOn)
				{
					Track(ref _T);
				}
				_stopwatch.Stop();
				if (_logger != null)
					_logger.Log(ToString(), "[Time Tracker = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
				_stopwatch.Reset();

				_stopwatch.Start();
				GetDistanceTransform();
				_stopwatch.Stop();
				if (_logger != null)
					_logger.Log(ToString(), "[Time Canny+DistTransform = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
				_stopwatch.Reset();

				_previousT = _T.Copy();
				// In learn mode the transform comes from a file, and Fit skips UpdateHomography in
				// that mode.
				if (_eModeDALREBEX == EModeDALREBEX.EWarpedLearnMode)
					ReadHomographyFile(imgFiles[i]);
				
				Matrix optimalH = null;
				float meanSquaredError = -1;
				_stopwatch.Start();
				// Fits against _T, which holds the previous image's fitted transform or the
				// restart transform.
				_resFitted = Fit(ref _T, ref _distMap, ref _gradX, ref _gradY);
				if (_resFitted != EResultDALREBEX.ENoFit)
				{
					optimalH = OptimalH;					
					meanSquaredError = MeanSquaredError;
				}
				_stopwatch.Stop();
				if (_logger != null)
					_logger.Log(ToString(), "[Time Fit = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
				_stopwatch.Reset();
				
				// Keeps the last '/'-separated segment up to its first '.'; for example,
				// "out/a/img.01.png" gives "img".
				string filename = imgFiles[i].Split('/')[imgFiles[i].Split('/').Length - 1].Split('.')[0];
				string outputImageFilename = _selectionResultsDataset + filename + "-out.png";
				_stopwatch.Start();
				datasetResults[i] = new DatasetDALREBEXResult { ImageName = imgFiles[i], ResultDALREBEX = _resFitted };
				// Output data is saved for every image, whatever the result.
				SaveOutputData(imgFiles[i], _resFitted, pathStatusFile, outputImageFilename);
				if (optimalH != null)
				{
					// A successful fit becomes the starting transform for the next, earlier, file.
					_T = optimalH.Copy();
					SetLastGrayImage(true);

					if (_logger != null)
						_logger.Log(ToString(), "Fit successful. Num Inliers = " + NumInliers + " MeanSquaredError = " + MeanSquaredError);
					SaveResultImage(true, outputImageFilename);
				}
				else
				{
					// After a failure the next file starts again from the initial transform.
					_T = _restartT.Copy();
					SetLastGrayImage(false);

					if (_logger != null)
						_logger.Log(ToString(), "Fit unsuccessful.");
					SaveResultImage(false, outputImageFilename);
				}
				_stopwatch.Stop();
				if (_logger != null)
					_logger.Log(ToString(), "[Time After Fit and saving data = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
				_stopwatch.Reset();
			}
			return datasetResults;
		}

		/// <summary>
		/// This function contains the crux of the <see cref="PointModelFitterBase"/>
		/// implementation. Important note: It does NOT set the value of the optimal 
		/// <see cref="Matrix"/> to the passed <see cref="currentHomography"/> matrix
		/// </summary>
		/// <param name="curTransform">the current tracked homography matrix from the tracker state</param>
		/// <returns> the <see cref="EResultDALREBEX"/> result of the fit</returns>
		private EResultDALREBEX Fit(ref Matrix curTransform, ref int[] distMap, ref float[] gradX, ref float[] gradY)
		{         
			// Fit reads these buffers through the fields in DetermineEdges and IsInlier.
			_distMap = distMap;
			_gradX = gradX;
			_gradY = gradY;

			_stopwatchFit.Start();
			if (_eModeDALREBEX != EModeDALREBEX.EWarpedLearnMode)
				UpdateHomography(curTransform);
			_stopwatchFit.Stop();
			if (_logger != null)
				_logger.Log(ToString(), "[Time Fit() UpdateHomography = " + _stopwatchFit.Elapsed.TotalMilliseconds + "]");
			_stopwatchFit.Reset();


			// Both lists are cleared here because DetermineEdges only appends to them.
			ClosestEdges.Clear();
			InlierState.Clear();
			_stopwatchFit.Start();
			DetermineEdges(curTransform);
			_stopwatchFit.Stop();
			if (_logger != null)
				_logger.Log(ToString(), "[Time Fit() DetermineEdges() = " + _stopwatchFit.Elapsed.TotalMilliseconds + "]");
			_stopwatchFit.Reset();

			_stopwatchFit.Start();
			// CalculateSquaredErrors appends to _curErrors and CountInliers reads it, so the clear
			// must come first and the two calls must stay in this order.
			_curErrors.Clear();
			MeanSquaredError = this.CalculateSquaredErrors(curTransform);
			this.CountInliers();
			_stopwatchFit.Stop();
			if (_logger != null)
				_logger.Log(ToString(), "[Time Fit() CalculateSquaredErrors() = " + _stopwatchFit.Elapsed.TotalMilliseconds + "]");
			_stopwatchFit.Reset();

			// Set before grading, so OptimalH holds curTransform even when the result is ENoFit.
			OptimalH = curTransform;

			if (_eModeDALREBEX == EModeDALREBEX.EClassifierMode)
			{
				// When no edge was found the MSE is 0, so this gate passes and the classifier
				// decides.
				if (MeanSquaredError > _dMaxSquared)
				{

					if (_logger != null)
						_logger.Log(ToString(), "MSE above set threshold");
					return EResultDALREBEX.ENoFit;
				}

				 _stopwatchFit.Start();
				 var probVector = _forestClf.PredictProbability(InlierState.ToArray());
				 // Index 1 is read as the probability of a good fit.
				 float probFit = probVector[1];
				 _stopwatchFit.Stop();


				if (_logger != null)
				{
					_logger.Log(ToString(), "Probability = [" + probVector[0] + "," + probVector[1] + "]");
					_logger.Log(ToString(), "[Time Fit() PredictProbability() = " + _stopwatchFit.Elapsed.TotalMilliseconds + "]");
				}

				_stopwatchFit.Reset();
				// Example with bounds 0.3 and 0.7: 0.7 gives EFit, 0.5 gives EMarginalFit, and 0.3
				// gives ENoFit, because both comparisons are strict.
				if (probFit >= _maxProb)
					return EResultDALREBEX.EFit;
				if (probFit > _minProb && probFit < _maxProb)
					return EResultDALREBEX.EMarginalFit;
				return EResultDALREBEX.ENoFit;
			}

			// Outside classifier mode the only test is the inlier count; the MSE is not checked.
			if (NumInliers < _minInliers)
				return EResultDALREBEX.ENoFit;

			return EResultDALREBEX.EFit;
		}

		private void DetermineEdges(Matrix H)
		{
			double EPS = 0.00000001;
			for (int i = 0; i < _numPointsModel; i++)
			{
				float x = _model.PointCollection[i].Point[0];
				float y = _model.PointCollection[i].Point[1];
				// Projective mapping of the model point, dividing by the homogeneous coordinate w.
				float imX = (float)((x * H[0, 0] + y * H[0, 1] + H[0, 2]) / (x * H[2, 0] + y * H[2, 1] + H[2, 2]));
				float imY = (float)((x * H[1, 0] + y * H[1, 1] + H[1, 2]) / (x * H[2, 0] + y * H[2, 1] + H[2, 2]));

				// Rounded to the nearest pixel for the bounds check and the distance map lookup.
				int xt = (int)Math.Round(imX);
				int yt = (int)Math.Round(imY);

				Point2D pointT = new Point2D(xt, yt);

				//Project normal vector of the model
				if (pointT.IsPointInImage(_size))
				{
					Point2DF modelNorm = new Point2DF(_model.PointCollection[i].Normal[0], _model.PointCollection[i].Normal[1]);
					double normFactor = Math.Sqrt(modelNorm.X * modelNorm.X + modelNorm.Y * modelNorm.Y);
					Point2DF normalPoint = new Point2DF(modelNorm.X / (float)(normFactor), modelNorm.Y / (float)normFactor);
					double w = x * H[2, 0] + y * H[2, 1] + H[2, 2];
					// Maps the unit normal through the Jacobian of the projective transform at
					// this point, (H row − image coordinate × H bottom row) / w, so the direction
					// stays perpendicular after perspective.
					float normX = (float)(((H[0, 0] - imX * H[2, 0]) * normalPoint.X + (H[0, 1] - imX * H[2, 1]) * normalPoint.Y) / w);
					float normY = (float)(((H[1, 0] - imY * H[2, 0]) * normalPoint.X + (H[1, 1] - imY * H[2, 1]) * normalPoint.Y) / w);
					Point2DF normTransformed = new Point2DF(normX, normY);

					float phi = (float)Math.Atan2(normTransformed.Y, normTransformed.X);
					// The distance value at the projected pixel sets how far to search for an
					// edge.
					int dist = _distMap[yt * _size.Width + xt];

					// Two candidates, one third of the distance away along the normal in each
					// direction; for example dist = 9 and phi = 0 give imX + 3 and imX − 3.
					Point2D p1 = new Point2D((int)Math.Round(imX + dist / 3.0 * Math.Cos(phi)), (int)Math.Round(imY + dist / 3.0 * Math.Sin(phi)));
					Point2D p2 = new Point2D((int)Math.Round(imX - dist / 3.0 * Math.Cos(phi)), (int)Math.Round(imY - dist / 3.0 * Math.Sin(phi)));

					//KeyValuePair<Is inlier?, cos(th)|>

					var isGoodP1 = IsInlier(p1, normTransformed);
					var isGoodP2 = IsInlier(p2, normTransformed);

					float cosP1 = 0;
					float cosP2 = 0;

					// Every branch below adds exactly one entry to each list, so both lists stay
					// aligned with the model points.
					if (isGoodP1.Key || isGoodP2.Key)
					{
						InlierState.Add(1);
						if (isGoodP1.Key)
						{
							cosP1 = isGoodP1.Value;
							if(isGoodP2.Key)
							{
								cosP2 = isGoodP2.Value;
								// Keeps the candidate whose gradient is better aligned, that is,
								// the one with the larger |cos|; on a tie p1 is kept.
								if (cosP1 < cosP2)
								{
									ClosestEdges.Add(p2);
								}
								else
								{
									ClosestEdges.Add(p1);
								}
							}
							else
							{
								ClosestEdges.Add(p1);
							}
						}
						else if (isGoodP2.Key)
						{
							ClosestEdges.Add(p2);
						}
						else
						{
							ClosestEdges.Add(null);
						}                      
					}
					else
					{
						ClosestEdges.Add(null);
						InlierState.Add(0);
					}
				}
				else
				{
					// Points that project outside the image get no edge and count as outliers.
					ClosestEdges.Add(null);
					InlierState.Add(0);
				}
			}

		}

		/// <summary>
		/// Back-projects each closest edge through the inverse of H into unscaled model coordinates
		/// and averages the squared distances to the model points. Only points with an edge count,
		/// and if there are none the result is 0.
		/// </summary>
		private float CalculateSquaredErrors(Matrix H)
		{
			float mse = 0;
			float sum = 0;
			Matrix HInv = H.Inverse();

			for (int i = 0; i < _numPointsModel; i++)
			{
				// Indexing by i relies on DetermineEdges having added one entry per model point.
				if (ClosestEdges[i] != null)
				{
					var InvPt = new double[] { ClosestEdges[i].X, ClosestEdges[i].Y, 1 };
					Matrix CEdges = new Matrix(InvPt, 3);
					Matrix TCEdges = HInv * CEdges;
					double xInv = TCEdges[0, 0] / TCEdges[2, 0];
					double yInv = TCEdges[1, 0] / TCEdges[2, 0];
					double dx = _model.PointCollection[i].Point[0] - xInv;
					double dy = _model.PointCollection[i].Point[1] - yInv;
					// Example: model point (10, 10) and back-projected edge (13, 14) give 9 + 16 =
					// 25.
					double curError = dx * dx + dy * dy;
					_curErrors.Add((float)curError);

					sum += (float)curError;
				}
			}

			int length = _curErrors.Count;
			if (length > 0)
			{
				mse = sum / length;
			}
			else
			{
				mse = 0;
			}      
			return mse;
		}

		/// <summary>
		/// Accepts a candidate only if it lies inside the image on a pixel whose distance is zero,
		/// and the absolute cosine between the gradient and the normal reaches cos(_maxNormError).
		/// Gradients pointing in either direction are therefore accepted. The value is NaN when the
		/// angle was not computed.
		/// </summary>
		private KeyValuePair<bool, float> IsInlier(Point2D point, Point2DF norm)
		{
			if (point.IsPointInImage(_size))
			{
				if (_distMap[point.Y * _size.Width + point.X] == 0)
				{
					float dImagex = _gradX[point.Y * _size.Width + point.X];
					float dImagey = _gradY[point.Y * _size.Width + point.X];
					// A zero gradient makes cosTheta NaN, and the comparison below is then false,
					// so the candidate is rejected.
					float cosTheta = (norm.X * dImagex + norm.Y * dImagey) / (float)(Math.Sqrt(dImagex * dImagex + dImagey * dImagey) * Math.Sqrt(norm.X * norm.X + norm.Y * norm.Y));

					// Example: _maxNormError = 0.5236 gives a bound of about 0.866, so |cosTheta|
					// = 0.9 passes and 0.8 fails.
					if (Math.Abs(cosTheta) >= Math.Cos(_maxNormError))
					{
						return new KeyValuePair<bool, float>(true, Math.Abs(cosTheta));
					}
					else
					{
						return new KeyValuePair<bool, float>(false, Math.Abs(cosTheta));
					}
				}
				else
				{
					return new KeyValuePair<bool, float>(false, float.NaN);
				}
			}
			else
			{
				return new KeyValuePair<bool, float>(false, float.NaN);
			}
		}

		/// <summary>
		/// Counts squared errors strictly below _dMaxSquared; with _dMax = 5, an error of 25 does
		/// not count. Only points that have an edge are counted.
		/// </summary>
		private void CountInliers()
		{
			NumInliers = 0;
			int length = _curErrors.Count;
			for (int i = 0; i < length; i++)
			{
				if (_curErrors[i] < _dMaxSquared)
				{
					NumInliers++;
				}
			}
		}


		/// <summary>
		/// An initial estimate of the transformation matrix between the image and the model
		/// </summary>
		/// <param name="size"> the size of the image</param>
		/// <param name="model"> the model</param>
		/// <returns> the initial transformation matrix</returns>
		public Matrix GetInitialTransform(Size size, Model model)
		{
			// Scales the model so that its relatively wider bounding-box side spans half the
			// matching image side, multiplies that scale by _scaleHInit, and moves the box centre
			// to the image centre, with no rotation or perspective.
			Matrix H = new Matrix(3, 3);
			float xMin = float.MaxValue;
			float xMax = float.MinValue;
			float yMin = float.MaxValue;
			float yMax = float.MinValue;

			for (int i = 0; i < model.PointCollection.Count; i++)
			{
				if (model.PointCollection[i].Point[0] <= xMin) xMin = model.PointCollection[i].Point[0];
				if (model.PointCollection[i].Point[0] >= xMax) xMax = model.PointCollection[i].Point[0];
				if (model.PointCollection[i].Point[1] <= yMin) yMin = model.PointCollection[i].Point[1];
				if (model.PointCollection[i].Point[1] >= yMax) yMax = model.PointCollection[i].Point[1];
			}

			double scale;
			// Example: model x in 0..100 and y in 0..50 on a 200×200 image gives ratios 0.5 >
			// 0.25, so scale = 100 / 100 = 1.
			if (((xMax - xMin) / size.Width) > ((yMax - yMin) / size.Height))
			{
				scale = (0.5 * size.Width) / (xMax - xMin);
			}
			else
				scale = (0.5 * size.Height) / (yMax - yMin);

			// Continuing the example: offsetX = −1.5 × 50 + 100 = 25, so the centre x = 50 maps to
			// 1.5 × 50 + 25 = 100; offsetY = −1.5 × 25 + 100 = 62.5.
			double offsetX = (-_scaleHInit) * scale * (0.5 * (xMax + xMin)) + (0.5 * size.Width);
			double offsetY = (-_scaleHInit) * scale * (0.5 * (yMax + yMin)) + (0.5 * size.Height);

			H[0, 0] = scale * _scaleHInit; H[0, 1] = 0; H[0, 2] = offsetX;
			H[1, 0] = 0; H[1, 1] = scale * _scaleHInit; H[1, 2] = offsetY;
			H[2, 0] = 0; H[2, 1] = 0; H[2, 2] = 1;

			return H;
		}
	}
}
