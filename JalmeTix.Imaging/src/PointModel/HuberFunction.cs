using System;
using JalmeTix.Imaging.ImageBasics;

namespace JalmeTix.Imaging.PointModel
{
    public class HuberFunction
    {
        #region Members.
        
        private Size _size;

        /// <summary>
        /// Gets or sets the s.
        /// </summary>
        /// <value>
        /// The s.
        /// </value>
        public double S { get; private set; }

        #endregion Members.

        #region Constructor

        public HuberFunction(Size size)
        {
            _size = size;
            // The Huber threshold S is 15 and is fixed here. Distances below 15 pass through
            // linearly.
            S = 15.0;
        }

        #endregion Constructor.

        #region Methods

        /// <summary>
        /// Residual Function calculating the 2D distance of an Shifted, Edge detected calibration
        /// image to a live image.
        /// </summary>
        /// <param name="pArray">Point of the scoring line a.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="distMap">Pte of pointers to the elements of the edge detected image</param>
        /// <returns>Approximate pixel distance between the two images</returns>
        public double GetFunctionValue(float[] pArray, double[] parameters, int[] distMap)
        {
            double mappedX = 0; // variable to hold intermediate results
            int resultIndex1 = 0; // array index pointing to pixel points x
            int resultIndex2 = 0; // array index pointing to pixel points y
            double pX = pArray[0];
            double resultCandidate, mappedY;
            double pY = pArray[1];
            // Same eight-parameter projective mapping as DistanceFunction, taking the template
            // point into image coordinates.
            double denominator = pX * parameters[6] + pY * parameters[7] + 1;
            double reciprocal = 1 / denominator; // Speeds up the computation by avoiding division.
            mappedX = (pX * parameters[0] + pY * parameters[1] + parameters[2])
                           * reciprocal;

            mappedY = (pX * parameters[3] + pY * parameters[4] + parameters[5])
                                * reciprocal;

            // Figure out which pixel this is and write back a value
            resultIndex1 = (int)Math.Floor(mappedX);
            resultIndex2 = (int)Math.Floor(mappedY);

            // Figure out in which pixel of the image matrix resides.
            resultCandidate = mappedX - resultIndex1;
            mappedY = mappedY - resultIndex2;

            double retVal = 0.0;

            // Need to resize the result to reflect the point of interest if an image different from 
            // the edge detected image is used for fitting.
            if (resultIndex1 < _size.Width - 1 && resultIndex2 < _size.Height - 1
                && resultIndex1 >= 0 && resultIndex2 >= 0)
            {
                // Four fold interpolation, Note the if statement below is to deal with the case
                // when the given repeat time, the fit does not align with the point of focus in
                // the image.See line 212, pointModeling.cs.

                retVal = distMap[resultIndex2 * _size.Width + resultIndex1] * (1 - resultCandidate) * (1 - mappedY)
                       + distMap[resultIndex2 * _size.Width + (resultIndex1 + 1)] * resultCandidate * (1 - mappedY)
                       + distMap[(resultIndex2 + 1) * _size.Width + resultIndex1] * (1 - resultCandidate) * mappedY
                       + distMap[(resultIndex2 + 1) * _size.Width + (resultIndex1 + 1)] * resultCandidate * mappedY;

                // Apply the Huber function to the data.
                if (Math.Abs(retVal) < S)
                    return retVal; // residual minimization
                else
                    return Math.Sqrt(2.0f * S * Math.Abs(retVal) - S * S);  // outlier removal
            }
            else
            {
                // Points mapped outside the image add zero residual and zero gradient, so the fit
                // cannot be pulled back by them.
                return 0.0;  // if the fitted guess is outside of the focus of the image, then do not perform blurring.
            }
        }

        /// <summary>
        /// GetPartialDerivative for multiple parameter model
        /// </summary>
        /// <param name="pArray">Point of the scoring line a.</param>
        /// <param name="parameters">Model Parameters</param>
        /// <param name="paramIdx">Current Index of parameter</param>
        /// <param name="distMap">Edge detected, shifted, blurred image used for fiting.</param>
        /// <returns>Value of the partial derivative for given D (a) - params 7 and 3</returns>
        public double GetPartialDerivative(float[] pArray, double[] parameters, int paramIdx, int[] distMap)
        {
            // Central-difference step of 1e-9. The residual changes only through sub-pixel
            // interpolation, which is piecewise linear, so the tiny step gives the local slope.
            double delta =
            0.000000001; // have to make sure that the delta parameter is very small & we calculate & balance the pixel value.
                         // Note that the delta
            double[] shiftedParameters = new double[parameters.Length];
            Array.Copy(parameters, shiftedParameters, parameters.Length);
            shiftedParameters[paramIdx] = parameters[paramIdx] + delta;

            double res_f = GetFunctionValue(pArray, shiftedParameters, distMap);

            shiftedParameters[paramIdx] = parameters[paramIdx] - delta;
            double res_b = GetFunctionValue(pArray, shiftedParameters, distMap);

            return (res_f - res_b) / (2.0000000000 * delta);
        }

        #endregion Methods
    }
}
