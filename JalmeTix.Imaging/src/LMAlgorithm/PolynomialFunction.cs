using System;

namespace JalmeTix.Imaging.LMAlgorithm
{
    /// <summary>
    /// A class representing a polynomial function.
    /// Equation: GetY(x) = a0*x^(n-1) + a1*x^(n-2) + ... + a(n-1)
    /// </summary>
    public class PolynomialFunction : LMFunction
    {
        #region Fields

        /// <summary>
        /// Fixed when the object is built; GetY reads exactly this many entries of a, so a must
        /// have at least this length.
        /// </summary>
        private int _numParams;

        #endregion

        #region Constructor

        /// <summary>
        /// A constructor for the polynomial function where the num params is equal to the 
        /// number of inital parameter estimates
        /// </summary>
        /// <param name="paramsArray">an initial array of parameters (incorrect values are ok)</param>
        public PolynomialFunction(double[] paramsArray)
        {
            _numParams = paramsArray.Length;
        }
    
        #endregion

       
        #region Overridden Methods

        /// <summary>
        /// Evaluates the polynomial at the x value
        /// using the coefficients given in a
        /// </summary>
        /// <param name="x">value x</param>
        /// <param name="a">The coefficients, highest power first</param>
        /// <returns>the evaluatuon of y at x</returns>
        public override double GetY(double x, double[] a)
        {
            double y = 0;

            for (int i = 0; i < _numParams; i++)
            {
                // Highest power first, e.g. a = {2, 3, 4} at x = 2 gives 8 + 6 + 4 = 18.
                y += a[i] * Math.Pow(x, _numParams - 1 - i);
            }

            return y;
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
            // The polynomial is linear in its coefficients, so the derivative does not depend on
            // a. Math.Pow(0, 0) is 1, so the constant term's derivative stays 1 at x = 0.
            return Math.Pow(x, _numParams - 1 - parameterIndex);
        }


        #endregion        
    }
}
