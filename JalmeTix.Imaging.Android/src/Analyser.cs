using System;
using System.Runtime.InteropServices;

using Java.Nio;
using Android.Runtime;

using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Emgu.CV.CvEnum;

using JalmeTix.Imaging.LMAlgorithm;
using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.Utils;
using JalmeTix.Imaging.Analysis;
using JalmeTix.Imaging.CoreException;
using JalmeTix.Imaging.ImageBasics;
using JalmeTix.Imaging.PointModel;
using System.Collections.Generic;
using JalmeTix.Imaging.Colour;

namespace JalmeTix.Imaging.Android
{
	/// <summary>
	/// Android implementation of AnalyserBase. It runs the Levenberg–Marquardt fits and the profile
	/// alignment in native code, passing data through direct NIO buffers.
	/// </summary>
	public class Analyser : AnalyserBase
	{
		private LMNDKOp _lmNDK;

		private DoubleBuffer _profileBuffer;
		private DoubleBuffer _referenceBuffer;
		private DoubleBuffer _alignedBuffer;

		private DoubleBuffer _signalBuffer;
		private DoubleBuffer _paramsBuffer;
		private DoubleBuffer _dataXBuffer;
		private DoubleBuffer _dataYBuffer;


        public Analyser()
            : base()
		{
			_lmNDK = new JalmeTix.Imaging.Android.LMNDKOp();
		}

        /// <summary>
        /// Fits a polynomial of the given order only to samples inside the baseline regions. The
        /// baseline is then evaluated over the whole profile. Each region is [start, end), and both
        /// ends must lie within the profile.
        /// </summary>
        override public BaselineFitResult GetBaseline(float[] profile, List<int[]> baselineRegions, int baselineOrder)
        {
            // prepare the data regions that will be used to fit
            int numRegions = baselineRegions.Count;
            List <double> baselineLinX = new List<double>();
            List<double> baselineLinY = new List<double>();

            for (int r = 0; r < numRegions; r++)
            {
                for (int i = baselineRegions[r][0]; i < baselineRegions[r][1]; i++)
                {
                    baselineLinX.Add(i);
                    baselineLinY.Add(profile[i]);
                }
            }
            double[] dataX = baselineLinX.ToArray();
            double[] dataY = baselineLinY.ToArray();

            // prepare the initial params for the optimisation
            double[] parameters = new double[baselineOrder + 1];
            int numParams = parameters.Length;
            for (int i = 0; i < numParams; i++)
            {
                // All coefficients start at 1 as the initial guess for the native optimiser.
                parameters[i] = 1.0;
            }
            int numPointsX = dataX.Length;
            int numPointsY = dataY.Length;

            // Set up the nio Buffers to be processed
            _paramsBuffer = ByteBuffer.AllocateDirect(numParams * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
            _dataXBuffer = ByteBuffer.AllocateDirect(numPointsX * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
            _dataYBuffer = ByteBuffer.AllocateDirect(numPointsY * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();

            if (!_paramsBuffer.IsDirect || !_dataXBuffer.IsDirect || !_dataYBuffer.IsDirect)
                throw new ArgumentException("LM NIO Buffer is not direct!");

            // pin the parameters (will get updated in final polish)
            IntPtr paramsPtr = _paramsBuffer.GetDirectBufferAddress();
            Marshal.Copy(parameters, 0, paramsPtr, numParams);

            // pin the data to be processed
            IntPtr workingDataXPtr = _dataXBuffer.GetDirectBufferAddress();
            Marshal.Copy(dataX, 0, workingDataXPtr, numPointsX);
            IntPtr workingDataYPtr = _dataYBuffer.GetDirectBufferAddress();
            Marshal.Copy(dataY, 0, workingDataYPtr, numPointsY);

            // Run the interated optimal fit in native code
            _lmNDK.FitBaseline(_paramsBuffer, _dataXBuffer, _dataYBuffer, numPointsX, baselineOrder);

            // move the values from the buffer that we pinned to an easily manipulated array
            Marshal.Copy(paramsPtr, parameters, 0, numParams);

            // generate the final pseudo baseline model which will be directly subtracted from the input profile data
            int numPoints = profile.Length;
            float[] baseline = new float[numPoints];
            LMFunction f = new PolynomialFunction(parameters);
            for (int i = 0; i < numPoints; i++)
            {
                // The baseline is evaluated at sample indices 0..n-1, matching the x values used
                // for the fit.
                baseline[i] = (float)f.GetY(i, parameters);
            }

            // calculate the mean squared error of the optimal fit
            double[] errors = new double[numPointsY];
            double sumSquaredErrors = 0f;
            for (int i = 0; i < numPointsY; i++)
            {
                errors[i] = dataY[i] - f.GetY(dataX[i], parameters);
                sumSquaredErrors += errors[i] * errors[i];
            }
            // Averages over fitted points only. If no region contains samples, this divides by
            // zero and the result is NaN.
            float mean_squared_error = (float)sumSquaredErrors / numPointsY;

            // return the baseline modelled fit
            BaselineFitResult result = new BaselineFitResult()
            {
                Baseline = baseline,
                MSE = mean_squared_error
            };
            return result;
        }

        /// <summary>
        /// Aligns a profile to a reference of equal length. The input profile is returned unchanged
        /// for single-sample input, or when native alignment reports failure.
        /// </summary>
        override public float[] AlignProfile(float[] profile, float[] reference)
        {
            int numProfilePoints = profile.Length;
            int numReferencePoints = reference.Length;

            if (numProfilePoints != numReferencePoints)
                throw new EvrimexCoreException("Different lenght profiles for alignment");

            if (numProfilePoints == 1)
                return profile;

            // convert the floats to double array of Xs and Ys
            double[] profileLinY = new double[numProfilePoints];
            double[] referenceLinY = new double[numProfilePoints];
            double referenceSum = 0.0f;
            for (int i = 0; i < numProfilePoints; i++) {
                profileLinY[i] = profile[i];
				referenceLinY[i] = reference[i];
                referenceSum += reference[i];
            }

            // normalise using the reference (which is what it will be aligned to)
            for (int i = 0; i < numProfilePoints; i++) {
                // The reference is scaled to sum to 1, and the profile is not. A reference summing
                // to zero gives infinities or NaN here.
                referenceLinY[i] /= referenceSum;
            }

            // create some empty space to align with
            double[] alignedProfile = new double[numProfilePoints];

			// Set up the nio Buffers to be processed
			_profileBuffer = ByteBuffer.AllocateDirect(numProfilePoints * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
			_referenceBuffer = ByteBuffer.AllocateDirect(numProfilePoints * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
			_alignedBuffer = ByteBuffer.AllocateDirect(numProfilePoints * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();

			if (!_profileBuffer.IsDirect || !_referenceBuffer.IsDirect || !_alignedBuffer.IsDirect )
				throw new ArgumentException("LM NIO Buffer is not direct!");
                
            // move the working params into pinned memory to be fully processed in native code
            IntPtr profilePtr = _profileBuffer.GetDirectBufferAddress();
			Marshal.Copy(profileLinY, 0, profilePtr, numProfilePoints);

			IntPtr referencePtr = _referenceBuffer.GetDirectBufferAddress();
			Marshal.Copy(referenceLinY, 0, referencePtr, numProfilePoints);

			IntPtr alignedPtr = _alignedBuffer.GetDirectBufferAddress();
			// Zeroes the output buffer before the native call writes to it.
			Marshal.Copy(alignedProfile, 0, alignedPtr, numProfilePoints);

            // run the alignment native code - this is moderately computationally expensive 
            if (!_lmNDK.AlignProfile(_profileBuffer, _referenceBuffer, _alignedBuffer, numProfilePoints))
                return profile;

            // pull out the aligned data into managed memory
			Marshal.Copy(alignedPtr, alignedProfile, 0, numProfilePoints);

            float[] finalAlignedProfile = new float[numProfilePoints];
            for (int i = 0; i < numProfilePoints; i++) {
                finalAlignedProfile[i] = (float)alignedProfile[i];
            }

            return finalAlignedProfile;
        }

        /// <summary>
        /// Finds the control line by fitting Gaussians in sliding windows over the trimmed,
        /// inverted profile. It then shifts a trimmed window of the original profile so the control
        /// peak sits at the middle of the first ControlProfileRegion.
        /// </summary>
        override public ControlLineFittingResult ControlLineProfileCorrection(float[] profile, Model dalrebexModel, int stripIdx)
        {
            ControlLineFittingResult result = new ControlLineFittingResult();
            result.Success = false;

			int trimSamples = dalrebexModel.StripInfoCollection[stripIdx].ControlCorrectionParams.Trim;
			int div = dalrebexModel.StripInfoCollection[stripIdx].ControlCorrectionParams.DivProfile;
			int stepSearch = dalrebexModel.StripInfoCollection[stripIdx].ControlCorrectionParams.StepSearch;
			int[] searchLimits = dalrebexModel.StripInfoCollection[stripIdx].ControlCorrectionParams.SearchLimits;
			float minFitPerc = dalrebexModel.StripInfoCollection[stripIdx].ControlCorrectionParams.MinFitPerc;
			string method = dalrebexModel.StripInfoCollection[stripIdx].ControlCorrectionParams.Method;

			int profileLength = profile.Length;
			// At least one sample must remain after trimming both ends.
			if (2 * trimSamples >= profileLength)
				throw new EvrimexCoreException("Gaussian Control peak - Trim length too big for profile length");

			// Trim line: we are using directly the profiled stripped in the dalrebex trimmed.
			// The summation controls in which is the lenght of the effective profile (see beginning of dalrebexCode)
			int lengthNonTrimmedProfile = profileLength - (2 * trimSamples);
			float[] trimmedProfile = new float[lengthNonTrimmedProfile];
			for (int i = 0; i < lengthNonTrimmedProfile; i++)
				trimmedProfile[i] = profile[i + trimSamples];

			double gaussianPeakLocation = double.NaN;
            if (method == "window")
            {
                // Invert the line (bands are negative)
                double[] invertedSamples = new double[lengthNonTrimmedProfile];
                for (int i = 0; i < lengthNonTrimmedProfile; i++)
                {
                    // Lines are darker than the background, so subtracting from 255 turns them
                    // into positive peaks that the fit can find.
                    invertedSamples[i] = 255.0 - trimmedProfile[i];
                }

                int windowLen = lengthNonTrimmedProfile / div;

                // Number of windows for gaussian fitting and step size
                int numWindows = (searchLimits[1] - searchLimits[0] - windowLen) / stepSearch;

                // Declare list to save window information
                List<GaussianFitResult> fittedResults = new List<GaussianFitResult>();
                List<int> idxWindow = new List<int>();

                // Gaussian fit parameters: Amplitute, peak location, std
                for (int iWindow = 0; iWindow < numWindows; iWindow++)
                {
                    // Window range
                    int loIdxWindow = searchLimits[0] + iWindow * stepSearch;
                    int upIdxWindow = searchLimits[0] + iWindow * stepSearch + windowLen;

                    // Get row segment within window range
                    int lenRowSegment = upIdxWindow - loIdxWindow;
                    double[] rowSegment = new double[lenRowSegment];
                    int segSample = 0;
                    for (int iSample = loIdxWindow; iSample < upIdxWindow; iSample++)
                    {
                        rowSegment[segSample] = invertedSamples[iSample];
                        segSample++;
                    }

                    // Fit Gaussian to window
                    GaussianFitResult currFit = FitGaussian(rowSegment, lenRowSegment, true);

                    // include this fit in the list if it matches some basic quality assumptions
                    double locationEstimate = searchLimits[0] + iWindow * stepSearch + currFit.Parameters[1];
                    double widthCheck = Math.Abs(currFit.Parameters[3] - currFit.Parameters[0]);
                    if (currFit.Parameters[0] > 0  && locationEstimate < upIdxWindow && locationEstimate > loIdxWindow && currFit.RSquared > minFitPerc && widthCheck <= 255)
                    {
                        fittedResults.Add(currFit);
                        idxWindow.Add(iWindow);
                    }
                }

                int fittedResultCount = fittedResults.Count;
                if (fittedResultCount == 0)
                {
                    Console.WriteLine("Gaussian Control peak - Could not find any gaussian peaks");
                    result.FittedProfile = trimmedProfile;
                    return result;
                }

                // Find largest gaussian peak
                GaussianFitResult maxResult = new GaussianFitResult();
                double maxAmplitude = double.MinValue;
                int maxIdxWindow = -1;
                for (int i = 0; i < fittedResultCount; i++)
                {
                    // The strict comparison means the first window wins ties, so the earliest of
                    // equal peaks is chosen.
                    if (fittedResults[i].Parameters[0] > maxAmplitude)
                    {
                        maxAmplitude = fittedResults[i].Parameters[0];
                        maxResult = fittedResults[i];
                        maxIdxWindow = idxWindow[i];
                    }
                }

                if (maxResult.Parameters == null)
                {
                    Console.WriteLine("Gaussian Control peak - Could not find control line peak");
                    result.FittedProfile = trimmedProfile;
                    return result;
                }

                // Control line location
                gaussianPeakLocation = searchLimits[0] + maxIdxWindow * stepSearch + maxResult.Parameters[1];
            }
            else
            {
                Console.WriteLine("ControlLineProfileCorrection - Not a valid control line peak finding method");
                throw new NotImplementedException();
            }

            // Keep Control line in the same position all the time (use the middle position of the prior ControlProfileRegion)
            int[] controlRegionIdx = dalrebexModel.StripInfoCollection[stripIdx].ControlProfileRegion[0];
            int halfRegionLength = (controlRegionIdx[1] - controlRegionIdx[0]) / 2;      // (e.g. 40)
            int controlLocation = controlRegionIdx[0] + halfRegionLength;                // (e.g. 255 + 115 + 40 = 255 + 155)
            double diff = gaussianPeakLocation - controlLocation;
            // The shift is clamped to ±trimSamples. This keeps the resampling loop within
            // 0..profileLength and keeps the output length equal to the trimmed length.
            if (Math.Abs(diff) > trimSamples)                      // (e.g. if difference is bigger than 40 samples reduce it to 20 samples
            {
                if (diff < 0)
                    diff = -trimSamples;
                else
                    diff = trimSamples;
            }

            // Resample profile using the maximum location (center on the gaussian mode using the profile trimmed)
            float[] fittedProfile = new float[lengthNonTrimmedProfile];
            int idxFittedProfile = 0;
            // The peak location is measured in trimmed coordinates while controlLocation comes
            // from the model. Both are compared directly, so the model region must use the same
            // coordinates.
            for (int i = trimSamples + (int)diff; i < profileLength - trimSamples + (int)diff; i++)
            {
                fittedProfile[idxFittedProfile] = profile[i];
                idxFittedProfile++;
            }

            result.FittedProfile = fittedProfile;
            result.Success = true;
            return result;
        }

        /// <summary>
        /// Fits a Gaussain peak to a waveform, outputting the result in a GaussainFitResult object
        /// </summary>
        /// <param name="signal">An array of doubles representing the waveform</param>
        /// <param name="length">The length of the waveform</param>
        /// <param name="offset">True if the signal has an offset, i.e. the Gaussian peak is not centred around zero</param>
        /// <returns>A GaussianFitResult object containing the coefficients for the gaussain and the level of fit</returns>
        private GaussianFitResult FitGaussian(double[] signal, int length, bool offset = false)
        {
            GaussianFitResult gaussianResult = new GaussianFitResult();

            // due to the complexity of this type of function and the number of variables, it is advisable to use an initial guess
            // of the coefficients that is close
            int numParams = 3;
            if (offset) { numParams = 4; }
            double[] parameters = new double[numParams];

            if (offset)
            {
                parameters[0] = 1;
                // Starting the centre at the window middle keeps the optimiser near a peak inside
                // the window. Integer division puts it at 20 for a length of 41.
                parameters[1] = length / 2;
                parameters[2] = 2;
                // In offset mode the parameters are [amplitude, centre, width, offset].
                parameters[3] = 30;
            }
            else
            {
                parameters[0] = 1;
                parameters[1] = length / 2;
                parameters[2] = 1;
            }

            // Pin the data to be processed
			_signalBuffer = ByteBuffer.AllocateDirect(length * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
            _paramsBuffer = ByteBuffer.AllocateDirect(numParams * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();

            if (!_signalBuffer.IsDirect || !_paramsBuffer.IsDirect)
                throw new ArgumentException("LM NIO Buffer is not direct!");

            IntPtr workingSignalPtr = _signalBuffer.GetDirectBufferAddress();
            Marshal.Copy(signal, 0, workingSignalPtr, length);
            IntPtr workingParamsPtr = _paramsBuffer.GetDirectBufferAddress();
            Marshal.Copy(parameters, 0, workingParamsPtr, numParams);

            // Call these functions to run the iterative minimisation in native code
            _lmNDK.FitGaussian(_signalBuffer, length, _paramsBuffer, numParams, offset);

            // Copy the values back into a managed array
            Marshal.Copy(workingParamsPtr, parameters, 0, numParams);

            double[] residuals = new double[length];
            double sumSquaredResiduals = 0f;
            for (int i = 0; i < length; i++)
            {
                // calculate the residuals of the fit
                if (offset)
                {
                    // The exponent divides by (2σ)², not 2σ². Here the width parameter is read
                    // accordingly, and the residuals must match the model used by the native fit.
                    residuals[i] = signal[i] - ((parameters[0] * Math.Exp(-Math.Pow(i - parameters[1], 2) / Math.Pow(2 * parameters[2], 2))) + parameters[3]);
                }
                else
                {
                    residuals[i] = signal[i] - (parameters[0] * Math.Exp(-Math.Pow(i - parameters[1], 2) / Math.Pow(2 * parameters[2], 2)));
                }
                sumSquaredResiduals += residuals[i] * residuals[i];
            }

            // Find the average
            double mean = 0d;
            for (int i = 0; i < length; i++)
            {
                mean += signal[i];
            }
            mean /= length;

            double totalVariation = 0d;
            for (int i = 0; i < length; i++)
            {
                totalVariation += (signal[i] - mean) * (signal[i] - mean);
            }

            // R² compares the residuals against the variance around the mean. A flat signal gives
            // a total variation of 0, which makes the result infinite or NaN. That fit then fails
            // the minFitPerc check.
            float rSquared = 1f - (float)(sumSquaredResiduals / totalVariation);

            gaussianResult.Parameters = parameters;
            gaussianResult.RSquared = rSquared;

            return gaussianResult;
        }
    }
}
