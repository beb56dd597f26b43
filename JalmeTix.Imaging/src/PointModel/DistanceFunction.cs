namespace JalmeTix.Imaging.PointModel
{
    /// <summary>
    /// Desired function class to calculate X, Y, residuals,
    /// partial derivative and chi-square.
    /// </summary>
    public class DistanceFunction
    {
        /// <summary>
        /// Gets the function value x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="q">The q.</param>
        /// <param name="a">a.</param>
        /// <returns>Difference between the q and modelled x</returns>
        public float GetFunctionValueX(float[] x, float[] q, float[] a)
        {
            // Projective mapping with eight parameters: a[0..2] over the denominator give x, and
            // a[6], a[7] feed the shared denominator. At a[6] = a[7] = 0 it reduces to an affine
            // map.
            float denominator = x[0] * a[6] + x[1] * a[7] + 1;
            float xModeled = ((x[0] * a[0] + x[1] * a[1] + a[2]) / denominator);
            return q[0] - xModeled;
        }

        /// <summary>
        /// Gets the function value y.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="q">The q.</param>
        /// <param name="a">a.</param>
        /// <returns>Difference between the q and modelled y</returns>
        public float GetFunctionValueY(float[] x, float[] q, float[] a)
        {
            float denominator = x[0] * a[6] + x[1] * a[7] + 1;
            float yModeled = ((x[0] * a[3] + x[1] * a[4] + a[5]) / denominator);
            return q[1] - yModeled;
        }

        /// <summary>
        /// Gets the partial derivative x.
        /// </summary>
        /// <param name="x">x.</param>
        /// <param name="q">q.</param>
        /// <param name="a">a.</param>
        /// <param name="parameterIndex">Index of the parameter.</param>
        /// <returns>point.x Partial Derivative</returns>
        public float GetPartialDerivativeX(float[] x, float[] q, float[] a, int parameterIndex)
        {
            // Central difference with step 0.0005 in float precision; the error is of order step
            // squared.
            float increment = 0.0005f;
            float[] incrementedParameterValues = new float[a.Length];
            for (int f = 0; f < a.Length; f++)
            {
                incrementedParameterValues[f] = a[f];
            }

            // Only the one parameter is shifted, and the copy leaves the caller's array unchanged.
            incrementedParameterValues[parameterIndex] = a[parameterIndex] + increment;

            float positiveIncrementDeltaGx;
            positiveIncrementDeltaGx = GetFunctionValueX(x, q, incrementedParameterValues);

            incrementedParameterValues[parameterIndex] = a[parameterIndex] - increment;

            float negativeIncrementDeltaGx;
            negativeIncrementDeltaGx = GetFunctionValueX(x, q, incrementedParameterValues);
            return (positiveIncrementDeltaGx - negativeIncrementDeltaGx) / (2 * increment);
        }

        /// <summary>
        /// Gets the partial derivative y.
        /// </summary>
        /// <param name="x">x.</param>
        /// <param name="q">q.</param>
        /// <param name="a">a.</param>
        /// <param name="parameterIndex">Index of the parameter.</param>
        /// <returns>point.y Partial Derivative</returns>
        public float GetPartialDerivativeY(float[] x, float[] q, float[] a, int parameterIndex)
        {
            // Same central difference as the x version, using the y mapping from a[3..5].
            float increment = 0.0005f;
            float[] incrementedParameterValues = new float[a.Length];
            for (int f = 0; f < a.Length; f++)
            {
                incrementedParameterValues[f] = a[f];
            }
            incrementedParameterValues[parameterIndex] = a[parameterIndex] + increment;

            float positiveIncrementDeltaGy;

            positiveIncrementDeltaGy = GetFunctionValueY(x, q, incrementedParameterValues);

            incrementedParameterValues[parameterIndex] = a[parameterIndex] - increment;
            float negativeIncrementDeltaGy;

            negativeIncrementDeltaGy = GetFunctionValueY(x, q, incrementedParameterValues);
            return (positiveIncrementDeltaGy - negativeIncrementDeltaGy) / (2 * increment);
        }
    }
}
