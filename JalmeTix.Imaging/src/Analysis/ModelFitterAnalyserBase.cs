using JalmeTix.Imaging.Geometry;
using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.LMAlgorithm;
using JalmeTix.Imaging.Logging;
using System;
using System.Diagnostics;

namespace JalmeTix.Imaging.Analysis
{
	/// <summary>
	/// Base for analysers that fit a reference ProfileModel to a strip profile; derived classes
	/// supply the fit and the interpolation, this class scores the result.
	/// </summary>
	public abstract class ModelFitterAnalyserBase
	{
		#region Attributes

		protected float[] _mask;
		protected double[] _fitProfile;
		protected double[] _fitError;
		protected int _lenProfile;
		protected int _numParams;
		protected EModeMFA _mode;
		protected double[] _weights;
		protected double[][] _linearFit;

		private int _maskPadding;
		private ProfileModel _profileModel;
		private ILogger _logger;
		private double _maxMSE;
		private Stopwatch _stopwatch;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the profile parameters.
		/// </summary>
		/// <value>The profile parameters.</value>
		public double[] ProfileParameters {
			get;
			private set;
		}

		/// <summary>
		/// Gets the reset parameters.
		/// </summary>
		/// <value>The reset parameters.</value>
		public double[] ResetParameters {
			get;
			private set;
		}


		/// <summary>
		/// Gets the fitted profile.
		/// </summary>
		/// <value>The fitted profile.</value>
		public double[] FittedProfile {
			get;
			private set;
		}

		/// <summary>
		/// Gets the MSE.
		/// </summary>
		/// <value>The MSE.</value>
		public double MSE {
			get;
			private set;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="JalmeTix.Imaging.Analysis.ModelFitterAnalyserBase"/> class.
		/// </summary>
		/// <param name="model">Model.</param>
		/// <param name="maskPadding">Mask padding.</param>
		/// <param name="maxMSE">Max MSE.</param>
		/// <param name="mode">Mode.</param>
		/// <param name="logger">Logger.</param>
		protected ModelFitterAnalyserBase (ProfileModel model, int maskPadding, double maxMSE, EModeMFA mode = EModeMFA.EPiecewise, ILogger logger = null)
		{
			_logger = logger;
			_profileModel = model;
			// Every profile in the model is assumed to have the length of the first one; masks,
			// weights and buffers are all sized from it.
			_lenProfile = _profileModel.Profiles [0].Length;
			_numParams = 6;
			ProfileParameters = new double[_numParams];

			int count = _profileModel.Values.Count;
			// Half the span between the first and last model values, taken as an absolute value so
			// the reset starts positive whichever way the values run. For example, values 0 to 40
			// give 20.
			double reset = Math.Abs ( (_profileModel.Values [count - 1] - _profileModel.Values [0]) / 2.0f );
			// Neutral starting guess of six parameters; it also replaces ProfileParameters
			// whenever a fit is rejected.
			ResetParameters = new double[] {1, 0, 0, 0, 1, reset};
		
			_mask = new float[_lenProfile];	
			_fitProfile = new double[_lenProfile];
			_fitError = new double[_lenProfile];
			_maskPadding = maskPadding;
			// The mask must exist before FitModel runs, since only unmasked samples count toward
			// the error.
			InitializeMask ();
			_maxMSE = maxMSE;
			_mode = mode;
			if (_mode == EModeMFA.ELinear) {
				// The per-sample linear fit is built only in linear mode and stays null otherwise.
				_linearFit = GetLinearFit ();
			}
			_weights = GenerateWeights ();
			_stopwatch = new Stopwatch ();
		}

		#endregion

		#region Abstract Methods

		/// <summary>
		/// Fits the profile using parameters as initial guess.
		/// </summary>
		/// <param name="parameters">Initial Guess</param>
		/// <param name="profile">Profile.</param>
		protected abstract bool FitProfile (float[] profile, double[] parameters);

		/// <summary>
		/// Interpolates the profile.
		/// </summary>
		/// <param name="parameters">Parameters.</param>
		protected abstract void InterpolateProfile (double[] parameters);

		#endregion

		#region Public Methods

		/// <summary>
		/// Fits the model.
		/// </summary>
		/// <param name="profile">Profile</param>
		/// <returns>The model.</returns>
		public EResultProfileFit FitModel (float[] profile) {
			return FitModel (profile, (double[]) ResetParameters.Clone ());
		}

		/// <summary>
		/// Fits the model.
		/// </summary>
		/// <param name="profile">Profile</param>
		/// <param name="parameters">Parameters.</param>
		public EResultProfileFit FitModel (float[] profile, double[] parameters) {
			// Each stage is timed separately, and the stopwatch is reset between stages so that
			// the logged times do not add up.
			_stopwatch.Start ();
			FitProfile (profile, parameters);
			_stopwatch.Stop ();
			if (_logger != null) {
				_logger.Log (ToString (), "[MFA Time LM = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
			}
			_stopwatch.Reset ();

			_stopwatch.Start ();
			// Derived classes fill _fitProfile and _fitError here; FittedProfile shares the same
			// array and is not a copy.
			InterpolateProfile (parameters);
			FittedProfile = _fitProfile;
			_stopwatch.Stop ();
			if (_logger != null) {
				_logger.Log (ToString (), "[MFA Time Interpolation = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
			}
			_stopwatch.Reset ();

			_stopwatch.Start ();
			int cnt = 0;
			MSE = 0;
			for (int i = 0; i < _lenProfile; i++) {
				if (_mask [i] != 0) {
					MSE += _fitError [i] * _fitError [i];
					cnt++;
				}
			}

			// This is the root of the mean squared error over the unmasked samples. If padding
			// masks every sample, cnt is zero and the result is NaN. NaN is never greater than
			// _maxMSE, so such a fit is accepted.
			MSE /= cnt;
			MSE = Math.Sqrt (MSE);
			_stopwatch.Stop ();
			if (_logger != null) {
				_logger.Log (ToString (), "[MFA Time Error Calculation = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
			}


			// A rejected fit leaves ProfileParameters equal to the reset guess rather than the
			// rejected values.
			if (MSE > _maxMSE) {
				Array.Copy (ResetParameters, ProfileParameters, _numParams);
				return EResultProfileFit.ENoFit;
			} else {
				Array.Copy(parameters, ProfileParameters, _numParams);
				return EResultProfileFit.EFit;
			}
		}

		#endregion

		#region Private Methods
	
		/// <summary>
		/// Initializes the mask.
		/// </summary>
		private void InitializeMask () {
			for (int i = 0; i < _lenProfile; i++) {
				// The first and last maskPadding samples are excluded. For example, length 10 with
				// padding 2 keeps indices 2 to 7.
				if (i < _maskPadding || i >= _lenProfile - _maskPadding) {
					_mask [i] = 0f;
				} else {
					_mask [i] = 1.0f;
				}
			}
		}

		/// <summary>
		/// Generates the weights.
		/// </summary>
		/// <returns>The weights.</returns>
		private double[] GenerateWeights () {
			double[] stddev = new double[_lenProfile];
			double[] weights = new double[_lenProfile];
			int nSamples = _profileModel.Values.Count;

			for (int i = 0; i < _lenProfile; i++) {
				for (int j = 0; j < nSamples; j++) {
					// Variances are indexed by model sample first and then by profile position.
					stddev [i] += _profileModel.Variances [j][i];
				}
				stddev [i] /= nSamples;
				stddev [i] = Math.Sqrt (stddev [i]);
				// The weight is the inverse of the root of the mean variance at each position. A
				// position with zero variance gets an infinite weight.
				weights [i] = 1.0 / stddev [i];
			} 

			return weights;
		}

		/// <summary>
		/// Gets the linear fit.
		/// </summary>
		/// <returns>The linear fit.</returns>
		private double[][] GetLinearFit () {
			double[][] parameters = new double[2][];
			parameters [0] = new double[_lenProfile];
			parameters [1] = new double[_lenProfile];

			// A two-coefficient polynomial fitted at each profile position, relating model values
			// to the intensity at that position.
			PolynomialFunction polynomial = new PolynomialFunction (new double[2]);
			double minDeltaChi2 = 1E-30;
			int maxIter = 100;
			bool[] isFree = new bool[] { true, true};

			// ToArray implies Values holds floats; they are widened to double for the solver.
			double[] x = ConvertToDouble (_profileModel.Values.ToArray ());

			for (int i = 0; i < _lenProfile; i++) {
				double[] y = SliceProfiles (i);
				double[][] data = new double[][] { x, y};

				LMA lma = new LMA (polynomial, new double[] { 1, 1}, data, null, isFree, new Matrix (2, 2), minDeltaChi2, maxIter);
				lma.Fit ();

				parameters [0] [i] = lma.Parameters [0];
				parameters [1] [i] = lma.Parameters [1];
			}

			return parameters;
		}

		/// <summary>
		/// Slices the profiles.
		/// </summary>
		/// <returns>The profiles.</returns>
		/// <param name="index">Index.</param>
		private double[] SliceProfiles (int index) {
			int cnt = _profileModel.Profiles.Count;
			double[] slice = new double[cnt];
			for (int i = 0; i < cnt; i++) {
				slice [i] = _profileModel.Profiles [i] [index];
			}
			return slice;
		}

		/// <summary>
		/// Converts array to double.
		/// </summary>
		/// <returns>The to double.</returns>
		/// <param name="array">Array.</param>
		private double[] ConvertToDouble (float[] array) {
			if (array == null) {
				return null;
			}
			int len = array.Length;
			double[] a = new double[len];
			for (int i = 0; i < len; i++) {
				a [i] = array [i];
			}
			return a;
		}
		#endregion
	}
}
