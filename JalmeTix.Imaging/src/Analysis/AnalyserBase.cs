using System;
using System.Collections.Generic;
using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.Geometry;
using JalmeTix.Imaging.PointModel;
using Newtonsoft.Json;

namespace JalmeTix.Imaging.Analysis
{
    /// <summary>
    /// Shared profile extraction, smoothing and line measurement for strip analysers; the baseline,
    /// alignment and control-line correction are left to derived classes.
    /// </summary>
    public abstract class AnalyserBase
	{

		#region Abstract methods

		/// <summary>
		/// Aligns the profile.
		/// </summary>
		/// <returns>The profile.</returns>
		/// <param name="profile">Profile.</param>
		/// <param name="reference">Reference.</param>
		public abstract float[] AlignProfile (float[] profile, float[] reference);

		/// <summary>
		/// Controls the line profile correction.
		/// </summary>
		/// <returns>The line profile correction.</returns>
		/// <param name="profile">Profile.</param>
		/// <param name="dalrebexModel">Dalrebex model.</param>
		/// <param name="stripIdx">Strip index.</param>
		public abstract ControlLineFittingResult ControlLineProfileCorrection (float[] profile, Model dalrebexModel, int stripIdx);
		#endregion

		protected AnalyserBase()
		{
		}
		#region Profile Extraction

		/// <summary>
		/// Extracts the profile.
		/// </summary>
		/// <returns>The profile.</returns>
		/// <param name="imgDataArray">Image data array.</param>
		/// <param name="widthImage">Width image.</param>
		/// <param name="H">H.</param>
		/// <param name="stripCorners">Strip corners.</param>
		/// <param name="nSampleRows">Number sample rows.</param>
		/// <param name="nSampleCols">Number sample cols.</param>
		/// <param name="modeExtraction">Mode extraction.</param>
		public float[] ExtractProfile (int[] imgDataArray, int widthImage, Matrix H, List <float[]> stripCorners, int nSampleRows, int nSampleCols, EModeExtraction modeExtraction = EModeExtraction.NearestNeighbour) {
			// This array is discarded when a mode matches; for an unhandled mode, a zero profile
			// of nSampleCols is returned.
			float[] profile = new float[nSampleCols];

			switch (modeExtraction) {

				case EModeExtraction.NearestNeighbour : 
					profile = NearestNeighbourInterpolation (imgDataArray, widthImage, H, stripCorners, nSampleRows, nSampleCols);
					break;

				case EModeExtraction.BilinearInterpolation :
					profile = BilinearInterpolation (imgDataArray, widthImage, H, stripCorners, nSampleRows, nSampleCols);
					break;
			}

			return profile;
		}

		/// <summary>
		/// Extracts the profile.
		/// </summary>
		/// <returns>The profile.</returns>
		/// <param name="imgDataArray">Image data array</param>
		/// <param name="widthImage">Width image.</param>
		/// <param name="H">H.</param>
		/// <param name="stripCorners">Strip corners.</param>
		/// <param name="nSampleRows">Number sample rows.</param>
		/// <param name="nSampleCols">Number sample cols.</param>
        public float[] ExtractProfile(byte[] imgDataArray, int widthImage, Matrix H, List<float[]> stripCorners, int nSampleRows, int nSampleCols, EModeExtraction modeExtraction = EModeExtraction.NearestNeighbour)
        {
            
            float[] profile = new float[nSampleCols];

            switch (modeExtraction)
            {

                case EModeExtraction.NearestNeighbour:
                    profile = NearestNeighbourInterpolation(imgDataArray, widthImage, H, stripCorners, nSampleRows, nSampleCols);
                    break;

                case EModeExtraction.BilinearInterpolation:
                    profile = BilinearInterpolation(imgDataArray, widthImage, H, stripCorners, nSampleRows, nSampleCols);
                    break;
            }
 
			return profile; 

		}

        private float[] NearestNeighbourInterpolation<T>(T[] image, int widthImage, Matrix H, List<float[]> stripCorners, int nSampleRows, int nSampleCols)
        {
            float[] profile = new float[nSampleCols];

            // Corners 0→2 and 1→3 bound the sampling rows; each row then runs from the first edge
            // to the second. Corners are sampled and then mapped through H per point.
            float[] x0Space = GenerateLinearSpace(stripCorners[0][0], stripCorners[2][0], nSampleRows);
            float[] y0Space = GenerateLinearSpace(stripCorners[0][1], stripCorners[2][1], nSampleRows);
            float[] x1Space = GenerateLinearSpace(stripCorners[1][0], stripCorners[3][0], nSampleRows);
            float[] y1Space = GenerateLinearSpace(stripCorners[1][1], stripCorners[3][1], nSampleRows);

            for (int i = 0; i < nSampleRows; i++)
            {

                float[] x = GenerateLinearSpace(x0Space[i], x1Space[i], nSampleCols);
                float[] y = GenerateLinearSpace(y0Space[i], y1Space[i], nSampleCols);

                for (int j = 0; j < nSampleCols; j++)
                {
                    // Projective transform: homogeneous coordinates are divided by w. A w of zero
                    // gives infinite coordinates.
                    float w = (float)((H[2, 0] * x[j]) + (H[2, 1] * y[j]) + H[2, 2]);
                    float x_ = (float)(((H[0, 0] * x[j]) + (H[0, 1] * y[j]) + H[0, 2]) / w);
                    float y_ = (float)(((H[1, 0] * x[j]) + (H[1, 1] * y[j]) + H[1, 2]) / w);
                    // Casting to int truncates toward zero, which picks the top-left pixel.
                    // Nothing checks the bounds, so points outside the image throw.
                    profile[j] += Convert.ToInt32 (image[(int)y_ * widthImage + (int)x_]);
                }
            }
            for (int i = 0; i < nSampleCols; i++)
            {
                // Every column is the mean over the nSampleRows sampled rows.
                profile[i] /= nSampleRows;
            }

            return profile;
        }

        private float[] BilinearInterpolation<T>(T[] image, int widthImage, Matrix H, List<float[]> stripCorners, int nSampleRows, int nSampleCols)
        {
           
            float[] profile = new float[nSampleCols];

			int n = stripCorners.Count;
			List<float[]> shifted = new List<float[]>();
			for (int i = 0; i < n; i++)
			{
                // Unlike nearest neighbour, only the corners are mapped through H, and sampling
                // then runs linearly in image space.
                float w = (float)((H[2, 0] * stripCorners[i][0]) + (H[2, 1] * stripCorners[i][1]) + H[2, 2]);
				float u = (float)(((H[0, 0] * stripCorners[i][0]) + (H[0, 1] * stripCorners[i][1]) + H[0, 2]) / w);
				float v = (float)(((H[1, 0] * stripCorners[i][0]) + (H[1, 1] * stripCorners[i][1]) + H[1, 2]) / w);
                shifted.Add(new float[2] { u, v });
			}

			float[] uTopExtremePoints = GenerateLinearSpace(shifted[0][0], shifted[2][0], nSampleRows);
			float[] vTopExtremePoints = GenerateLinearSpace(shifted[0][1], shifted[2][1], nSampleRows);
			float[] uBottomExtremePoints = GenerateLinearSpace(shifted[1][0], shifted[3][0], nSampleRows);
			float[] vBottomExtremePoints = GenerateLinearSpace(shifted[1][1], shifted[3][1], nSampleRows);

			for (int i = 0; i < nSampleRows; i++)
			{

				float[] allUPoints = GenerateLinearSpace(uTopExtremePoints[i], uBottomExtremePoints[i], nSampleCols);
				float[] allVPoints = GenerateLinearSpace(vTopExtremePoints[i], vBottomExtremePoints[i], nSampleCols);

				for (int j = 0; j < nSampleCols; j++)
				{
                    
                    double x0 = Math.Floor(allUPoints[j]);
					double y0 = Math.Floor(allVPoints[j]);
					double x1 = allUPoints[j] - x0;
					double y1 = allVPoints[j] - y0;

					// Neighbour pixel values to be used in calculation
                    double topLeft = Convert.ToDouble (image[(int)y0 * widthImage + (int)x0]);
					double bottomLeft = Convert.ToDouble ( image[(int)(y0 + 1) * widthImage + (int)x0]);
					double topRight = Convert.ToDouble (image[(int)y0 * widthImage + (int)(x0 + 1)]);
					double bottomRight = Convert.ToDouble (image[(int)(y0 + 1) * widthImage + (int)(x0 + 1)]);

					// Standard bilinear weights. For example, fractions x1 = 0.25 and y1 = 0 give
					// 0.75·topLeft + 0.25·topRight.
					double value = topLeft * (1 - y1) * (1 - x1) + bottomLeft * y1 * (1 - x1) + topRight * (1 - y1) * x1 + bottomRight * y1 * x1;

                    profile[j] += (float)value;
				}
			}
            for (int i = 0; i < nSampleCols; i++)
            {
                profile[i] /= nSampleRows;
            }

            return profile;
        }

		/// <summary>
		/// Extracts the full area.
		/// </summary>
		/// <returns>The full area.</returns>
		/// <param name="imgDataArray">Image data array</param>
		/// <param name="widthImage">Width image.</param>
		/// <param name="H">H.</param>
		/// <param name="stripCorners">Strip corners.</param>
		/// <param name="nSampleRows">Number sample rows.</param>
		/// <param name="nSampleCols">Number sample cols.</param>
		public float[] ExtractFullArea(int[] imgDataArray, int widthImage, Matrix H, List <float[]> stripCorners, int nSampleRows, int nSampleCols) {
			
			float[] extractedArea = new float[nSampleRows * nSampleCols];

			int n = stripCorners.Count;
			List<float[]> shifted = new List<float[]>();
			for (int i = 0; i < n; i++)
			{
				float w = (float)( (H[2, 0] * stripCorners[i][0]) + (H[2, 1] * stripCorners[i][1]) + H[2, 2]);
				float x = (float)( ( (H[0, 0] * stripCorners[i][0]) + (H[0, 1] * stripCorners[i][1]) + H[0, 2]) / w);
				float y = (float)( ( (H[1, 0] * stripCorners[i][0]) + (H[1, 1] * stripCorners[i][1]) + H[1, 2]) / w);
				shifted.Add(new float[2]{x, y});
			}

			float[] x0Sp = GenerateLinearSpace(shifted[0][0], shifted[2][0], nSampleRows);
			float[] y0Sp = GenerateLinearSpace(shifted[0][1], shifted[2][1], nSampleRows);
			float[] x1Sp = GenerateLinearSpace(shifted[1][0], shifted[3][0], nSampleRows);
			float[] y1Sp = GenerateLinearSpace(shifted[1][1], shifted[3][1], nSampleRows);

			for (int i = 0; i < nSampleRows; i++) {

				float[] allXPoints = GenerateLinearSpace (x0Sp [i], x1Sp [i], nSampleCols);
				float[] allYPoints = GenerateLinearSpace (y0Sp [i], y1Sp [i], nSampleCols);

				for (int j = 0; j < nSampleCols; j++) {
					// The output is row-major, nSampleRows by nSampleCols, using truncated
					// nearest-pixel lookup.
					extractedArea [i * nSampleCols + j] = imgDataArray[(int)allYPoints [j] * widthImage + (int) allXPoints [j]];
				}
 			}

			return extractedArea;
		}

		/// <summary>
		/// Extracts the full area.
		/// </summary>
		/// <returns>The full area.</returns>
		/// <param name="imgDataArray">Image data array.</param>
		/// <param name="widthImage">Width image.</param>
		/// <param name="H">H.</param>
		/// <param name="stripCorners">Strip corners.</param>
		/// <param name="nSampleRows">Number sample rows.</param>
		/// <param name="nSampleCols">Number sample cols.</param>
		public float[] ExtractFullArea(byte[] imgDataArray, int widthImage, Matrix H, List <float[]> stripCorners, int nSampleRows, int nSampleCols)
		{

 			float[] extractedArea = new float[nSampleRows * nSampleCols];

			int n = stripCorners.Count;
			List<float[]> shifted = new List<float[]>();
			for (int i = 0; i < n; i++)
			{
				float w = (float)( (H[2, 0] * stripCorners[i][0]) + (H[2, 1] * stripCorners[i][1]) + H[2, 2]);
				float x = (float)( ( (H[0, 0] * stripCorners[i][0]) + (H[0, 1] * stripCorners[i][1]) + H[0, 2]) / w);
				float y = (float)( ( (H[1, 0] * stripCorners[i][0]) + (H[1, 1] * stripCorners[i][1]) + H[1, 2]) / w);
				shifted.Add(new float[2]{x, y});
			}

			float[] x0Sp = GenerateLinearSpace(shifted[0][0], shifted[2][0], nSampleRows);
			float[] y0Sp = GenerateLinearSpace(shifted[0][1], shifted[2][1], nSampleRows);
			float[] x1Sp = GenerateLinearSpace(shifted[1][0], shifted[3][0], nSampleRows);
			float[] y1Sp = GenerateLinearSpace(shifted[1][1], shifted[3][1], nSampleRows);

			for (int i = 0; i < nSampleRows; i++) {

				float[] allXPoints = GenerateLinearSpace (x0Sp [i], x1Sp [i], nSampleCols);
				float[] allYPoints = GenerateLinearSpace (y0Sp [i], y1Sp [i], nSampleCols);

				for (int j = 0; j < nSampleCols; j++) {
					extractedArea [i * nSampleCols + j] = imgDataArray[(int)allYPoints [j] * widthImage + (int) allXPoints [j]];
				}
 			}

			return extractedArea;
		}

		/// <summary>
		/// Extracts the full area.
		/// </summary>
		/// <returns>The full area.</returns>
		/// <param name="rgbDataArray">Image data array.</param>
		/// <param name="H">H.</param>
		/// <param name="stripCorners">Strip corners.</param>
		/// <param name="nSampleRows">Number sample rows.</param>
		/// <param name="nSampleCols">Number sample cols.</param>
		public float[,,] ExtractFullArea (byte[,,] rgbDataArray, Matrix H, List<float[]> stripCorners, int nSampleRows, int nSampleCols) {

			float[,,] extractedArea = new float[nSampleRows, nSampleCols, 3];

			int n = stripCorners.Count;
			List <float[]> shifted = new List<float[]> ();
			for (int i = 0; i < n; i++) {
				float w = (float)( (H [2, 0] * stripCorners [i] [0]) + (H [2, 1] * stripCorners [i] [1]) + H [2, 2]);
				float x = (float)( ( (H [0, 0] * stripCorners [i] [0]) + (H [0, 1] * stripCorners [i] [1]) + H [0, 2]) / w);
				float y = (float)( ( (H [1, 0] * stripCorners [i] [0]) + (H [1, 1] * stripCorners [i] [1]) + H [1, 2]) / w);
				shifted.Add (new float[2]{ x, y });
			}

			float[] x0Sp = GenerateLinearSpace (shifted [0] [0], shifted [2] [0], nSampleRows);
			float[] y0Sp = GenerateLinearSpace (shifted [0] [1], shifted [2] [1], nSampleRows);
			float[] x1Sp = GenerateLinearSpace (shifted [1] [0], shifted [3] [0], nSampleRows);
			float[] y1Sp = GenerateLinearSpace (shifted [1] [1], shifted [3] [1], nSampleRows);

			for (int i = 0; i < nSampleRows; i++) {
				float[] allXPoints = GenerateLinearSpace (x0Sp [i], x1Sp [i], nSampleCols);
				float[] allYPoints = GenerateLinearSpace (y0Sp [i], y1Sp [i], nSampleCols);

				for (int j = 0; j < nSampleCols; j++) {
					// The RGB array is indexed as [row, column, channel].
					extractedArea [i, j, 0] = rgbDataArray [(int)allYPoints [j], (int)allXPoints [j], 0];
					extractedArea [i, j, 1] = rgbDataArray [(int)allYPoints [j], (int)allXPoints [j], 1];
					extractedArea [i, j, 2] = rgbDataArray [(int)allYPoints [j], (int)allXPoints [j], 2];
				}
			}

			return extractedArea;
		}
		#endregion

		#region Get Median

		/// <summary>
		/// Gets the median.
		/// </summary>
		/// <returns>The median.</returns>
		/// <param name="array">Array.</param>
		public float GetMedian (float[] array) {
			int num = array.Length;
			// The caller's array is sorted in place. An empty array throws on the index.
			Array.Sort (array);
			float result = -1;
			if ( (num % 2) == 0) {
				result = (array [ (num / 2) - 1] + array [num / 2]) / 2.0f;
			} else {
				result = array [num / 2];
			}
			return result;
		}

		#endregion

		#region Operate Analysis
	
		/// <summary>
		/// Operates the analysis.
		/// </summary>
		/// <returns>The analysis.</returns>
		/// <param name="profile">Profile.</param>
		/// <param name="stripInfo">Strip info.</param>
		/// <param name="baselineOrder">Baseline order.</param>
		public AnalyserResult OperateAnalysis (float[] profile, StripInfo stripInfo, int baselineOrder = 2) {
			AnalyserResult result = new AnalyserResult ();
			result.Profile = profile;
			int numTestLine = stripInfo.TestProfileRegion.Count;
			int numCLine = stripInfo.ControlProfileRegion.Count;

			// The baseline must cover every index used by the test and control regions.
			BaselineFitResult baselineResult = GetBaseline (profile, stripInfo.BaselineProfileRegion, baselineOrder);
			result.Baseline = baselineResult.Baseline;


			List <Point2DF> pointsTLines = GetMinimum (profile, result.Baseline, stripInfo.TestProfileRegion);
			List <Point2DF> pointsCLine = GetMinimum (profile, result.Baseline, stripInfo.ControlProfileRegion);


			//For only CLine
			result.CLineHeight = pointsCLine [0].Y;
			result.CLinePosition = pointsCLine [0].X;
			result.TLineHeight = new List<float> ();
			result.TLinePosition = new List<float> ();
			result.TCRatio = new List<float> ();
			for (int i = 0; i < numTestLine; i++) {
				float testHeight = pointsTLines [i].Y;
				result.TLineHeight.Add (testHeight);
				result.TLinePosition.Add (pointsTLines[i].X);
				// Zero or NaN control heights give NaN or infinite ratios, and these are reported
				// as 0.
				float ratio = testHeight / result.CLineHeight;
				if (Single.IsNaN (ratio) || Single.IsInfinity (ratio)) {
					result.TCRatio.Add (0);
				} else {
					result.TCRatio.Add (testHeight / result.CLineHeight);
				}
			}

			return result;
		}

		/// <summary>
		/// Operates the analysis.
		/// </summary>
		/// <returns>The analysis.</returns>
		/// <param name="listProfiles">List profiles.</param>
		/// <param name="stripInfo">Strip info.</param>
		/// <param name="baselineOrder">Baseline order.</param>
		public AnalyserResult OperateAnalysis (List <float[]> listProfiles, StripInfo stripInfo, int baselineOrder = 2) {
			int nStripLanes = listProfiles.Count;
			// Every lane is assumed to be as long as the first; an empty list throws here.
			int nSamples = listProfiles [0].Length;
			AnalyserResult result = new AnalyserResult ();

			float[] meanProfile = new float[nSamples];
			for(int i = 0; i < nSamples; i++)
			{
				for(int j = 0; j < nStripLanes; j++)
				{
					meanProfile[i] += listProfiles[j][i];
				}
				meanProfile[i] /= nStripLanes;
			}

			return OperateAnalysis (meanProfile, stripInfo, baselineOrder);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Generates the linear space.
		/// </summary>
		/// <returns>The linear space.</returns>
		/// <param name="n">N.</param>
		float[] GenerateLinearSpace(int n) {
			float[] v = new float[n];
			// Symmetric indices centred on zero. For example, n = 4 gives -1.5, -0.5, 0.5, 1.5.
			float half = ((float)(n - 1)) / 2.0f;
			for (int i = 0; i < n; i++) {
				v [i] = ((float)i) - half;
			}
			return v;
		}

		/// <summary>
		/// Generates the linear space.
		/// </summary>
		/// <returns>The linear space.</returns>
		/// <param name="init">Init.</param>
		/// <param name="end">End.</param>
		/// <param name="nSamples">N samples.</param>
		public float[] GenerateLinearSpace(float init, float end, int nSamples) {
			float[] v = new float[nSamples];
			// This avoids dividing by zero when nSamples is 1; both ends are included otherwise.
			if(nSamples == 1){
				v[0] = init;
				return v;
			}
			float h = (end - init) / ((float) (nSamples - 1));
			for (int i = 0; i < nSamples; i++) {
				v [i] = init + ((float)i) * h;
			}
			return v;
		}

		/// <summary>
		/// Generates the gaussian.
		/// </summary>
		/// <returns>The gaussian.</returns>
		/// <param name="size">Size.</param>
		/// <param name="sigma">Sigma.</param>
		public float[] GenerateGaussian (int size, float sigma) {
			float[] gauss = new float[size];
			float[] indexes = GenerateLinearSpace (size);
			for (int i = 0; i < size; i++) {
				// Unnormalised; SmoothProfile divides by the kernel sum.
				gauss [i] = (float) Math.Exp(-0.5 * (indexes [i] / sigma) * (indexes [i] / sigma));
			}
			return gauss;
		}

		/// <summary>
		/// Smooths the profile.
		/// </summary>
		/// <returns>The profile.</returns>
		/// <param name="profile">Profile.</param>
		/// <param name="gaussKernel">Gauss kernel.</param>
		public float[] SmoothProfile (float[] profile, float[] gaussKernel) {
			int lProfile = profile.Length;
			int lKernel = gaussKernel.Length;
			float[] smooth = new float[lProfile];

			int wProfile = lProfile + (lKernel - 1);
			float[] wrapped = new float[wProfile];

			Buffer.BlockCopy (profile, 0, wrapped, 0, lProfile * sizeof (float));

			// The tail is padded with the profile mirrored from its last sample, so values near
			// the end still get a full kernel.
			for (int k = 0; k < lKernel - 1; k++) { 
				wrapped [lProfile + k] = profile [lProfile - 1 - k];
			}

			float sum = 0;
			for (int k = 0; k < lKernel; k++) {
				sum += gaussKernel [k];
			}

			int j = 0;
			int m = 0;

			// An odd kernel is centred on each sample. An even kernel starts at offset 0, which
			// shifts the output by half a kernel.
			if (lKernel % 2 == 0) {
				m = 0;
			} else {
				m = lKernel / 2;
			}
			// For an odd kernel, this gives exactly lProfile outputs. Example: length 5 with
			// kernel 3 gives i = 1 to 5, that is 5 values.
			for (int i = m; i < m + lProfile; i++) {
				float tmp = 0;
				for (int k = 0; k < lKernel; k++) {
					tmp += gaussKernel [k] * wrapped [i - m + k];
				}
				smooth [j] = tmp / sum;
				j++;
			}
 
			return smooth;
		}

		/// <summary>
		/// Gets the mean profile.
		/// </summary>
		/// <returns>The mean profile.</returns>
		/// <param name="listProfiles">List profiles.</param>
		public float[] GetMeanProfile (List<float[]> listProfiles) {
			int nStripLanes = listProfiles.Count;
			if (nStripLanes == 0) {
				// An empty list is rejected explicitly rather than failing on index access.
				throw new System.ArgumentException ("List of Profiles have 0 elements");
			}
			int nSamples = listProfiles [0].Length;

			float[] meanProfile = new float[nSamples];
			for (int i = 0; i < nSamples; i++) {
				for (int j = 0; j < nStripLanes; j++) {
					meanProfile [i] += listProfiles [j] [i];
				}
				meanProfile [i] /= nStripLanes;
			}
			return meanProfile;
		}

		/// <summary>
		/// Gets the baseline.
		/// </summary>
		/// <returns>The baseline.</returns>
		/// <param name="profile">Profile.</param>
		/// <param name="baselineRegions">Baseline regions.</param>
		/// <param name="baselineOrder">Baseline order.</param>
		public abstract BaselineFitResult GetBaseline (float[] profile, List <int[]> baselineRegions, int baselineOrder);

		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the minimum.
		/// </summary>
		/// <returns>The minimum.</returns>
		/// <param name="profile">Profile.</param>
		/// <param name="baseline">Baseline.</param>
		/// <param name="lims">Lims.</param>
		private List <Point2DF> GetMinimum (float[] profile, float[] baseline, List <int[]> lims) {
			int lenLims = lims.Count;
			List <Point2DF> points = new List<Point2DF> ();
			for (int i = 0; i < lenLims; i++) {
				float max = 0.0f;
				int maxCoord = lims [i] [0];
				// The upper bound is exclusive. Only positive dips below the baseline count, so
				// with no dip the height is 0 at the region start.
				for (int j = lims [i] [0]; j < lims [i] [1]; j++) {
					float value = baseline [j] - profile [j];
					if (value > 0 && value > max) {
						max = value;
						maxCoord = j;
					}
				}
				points.Add (new Point2DF { X = maxCoord, Y = max });
			}
			return points;
		}

		/// <summary>
		/// Determines whether this instance is profile over exposed the specified profile regions minExposureValue.
		/// </summary>
		/// <returns><c>true</c> if this instance is profile over exposed the specified profile regions minExposureValue; otherwise, <c>false</c>.</returns>
		/// <param name="profile">Profile.</param>
		/// <param name="regions">Regions.</param>
		/// <param name="minExposureValue">Minimum Exposure Value.</param>
		[Obsolete("IsProfileOverExposed(float[],List<int[]>) is deprecated, please use CheckProfileLevels(float[],List<int[]>)")]
		public bool IsProfileOverExposed(float[] profile, List<int[]> regions, int minExposureValue = 250)
		{
			bool isOverExposed = false;

			int numberOfRegionsToCheck = regions.Count;
			for (int i = 0; i < numberOfRegionsToCheck; i++)
			{
				// This returns on the first region whose average exceeds the limit.
				isOverExposed = AverageRegion(profile, regions[i]) > minExposureValue;
				if (isOverExposed)
				{
					return isOverExposed;
				}

			}
			return isOverExposed;
		}

		/// <summary>
		/// Checks the profile levels.
		/// </summary>
		/// <returns><c>true</c>, if profile levels was checked, <c>false</c> otherwise.</returns>
		/// <param name="profile">Profile.</param>
		/// <param name="regions">Regions.</param>
		/// <param name="minLevel">Min level.</param>
        /// <param name="maxLevel">Maximum value for the profile signal</param>
		public bool CheckProfileLevels(float[] profile, List<int[]> regions, int minLevel = 100, int maxLevel = 250)
		{
			bool isAcceptable = true;

			int numberOfRegionsToCheck = regions.Count;
			for (int i = 0; i < numberOfRegionsToCheck; i++)
			{
				float measurement = AverageRegion(profile, regions[i]);
				// Both limits are inclusive as acceptable values; the first region outside them
				// fails the check.
				if((measurement < minLevel) ||(measurement > maxLevel))
                {
                    isAcceptable = false;
					return isAcceptable;
				}
			}

			return isAcceptable;
		}

		/// <summary>
		/// Returns the average of the values between the region Indices
		/// </summary>
		/// <param name="profile">Profile.</param>
		/// <param name="region">Region of interest, first number of the region is the start index, second number of the region is the end index</param>
		/// <returns>The region.</returns>
		private float AverageRegion(float[] profile, int[] region)
		{
			float total = 0;


			// Both region ends are inclusive. For example, [3, 5] averages three samples.
			for (int i = region[0]; i <= region[1]; i++)
			{
				total += profile[i];
			}

			return total / (region[1] - region[0] + 1);
		}
		#endregion
	}
}
