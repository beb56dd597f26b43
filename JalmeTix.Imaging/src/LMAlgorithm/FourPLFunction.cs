using System;

namespace JalmeTix.Imaging.LMAlgorithm
{
    /// <summary>
    /// A class representing 4-Parameter Logistic Curve (4PL Eq).
    /// Equation: GetY(x) = (a-d)/(1+(x/c)^b)+d
    /// </summary>
    public class FourPLFunction : LMFunction
    {
        #region Overridden Methods

        /// <summary>
        /// Evaluates the 4Parameter Logistic Equation (4PL) at the x vale
        /// using the parameters given in a
        /// </summary>
        /// <param name="x">value x</param>
        /// <param name="a">The parameters A0 - A3</param>
        /// <returns>the evaluatuon of y at x</returns>
        public override double GetY(double x, double[] a)
        {
            // At x = a[2] this gives the midpoint (a0 + a3) / 2, e.g. a = {1, 2, 10, 0}, x = 10
            // gives 0.5.
            return (a[0] - a[3]) / (1 + Math.Pow(x / a[2], a[1])) + a[3];
        }


        /// <summary>
        /// Calculates the first partial derievative at the given parameter.
        /// Partial derivative around a[parameterIndex] for GetY(a, x)
        /// </summary>
        /// <param name="a">The values [a0...am] of the parameters [A0...Am]</param>
        /// <param name="parameterIndex">The parameter index i of parameter <see cref="Ai"/></param>
        /// <param name="x">value xi</param>
        /// <returns>the partial derivative</returns>
        public override double GetPartialDerivative(double x, double[] a, int parameterIndex)
        {
            double derivative = 0;

            // Prevent division by zero
            if (x == 0)
            {
                x += 0.00001;
            }

            switch (parameterIndex)
            {
                case 0:
                    derivative = 1 / (1 + Math.Pow(x / a[2], a[1]));
                    break;
                case 1:
                    derivative = -(a[0] - a[3]) / Math.Pow(1 + Math.Pow(x / a[2], a[1]), 2) * Math.Pow(x / a[2], a[1]) * Math.Log(x / a[2]);
                    break;
                case 2:
                    derivative = (a[0] - a[3]) / Math.Pow(1 + Math.Pow(x / a[2], a[1]), 2) * Math.Pow(x / a[2], a[1]) * (a[1] / a[2]);
                    break;
                case 3:
                    // Equal to 1 minus the case 0 value, because the two weights of a[0] and a[3]
                    // sum to 1.
                    derivative = (-1 / (1 + Math.Pow(x / a[2], a[1]))) + 1;
                    break;
                default:
                    // Only indices 0 to 3 exist for the four parameters.
                    throw new ArgumentException("No valid parameter index: " + parameterIndex);
            }

            return derivative;
        }


        #endregion        
    }
}
