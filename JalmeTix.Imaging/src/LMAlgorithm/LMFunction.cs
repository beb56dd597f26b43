namespace JalmeTix.Imaging.LMAlgorithm
{
    /// <summary>
    /// Base for curves fitted by least squares; subclasses supply GetY and may give analytic
    /// derivatives.
    /// </summary>
    public abstract class LMFunction : ILMFunction
    {
        #region Abstract Methods

        /// <summary>
        /// Evaluates the function at the given value x
        /// </summary>
        /// <param name="x">value[s] x</param>
        /// <param name="a">The values [a0...am] of the parameters [A0...Am]</param>
        /// <returns>the evaluatuon of y at xu</returns>
        public abstract double GetY(double x, double[] a);
      
        #endregion
        
        #region Public Methods

        /// <summary>
        /// Makes a partial derivative around the parameter with index parameterIndex
        /// Partial derivative around a[i] =
        /// (GetY(a, x[i - 1], a[0..i-1], a[i] + eps) - GetY(a, x[i - 1], a[0..i-1], a[i] - eps)) / (2*eps)
        /// with epsilon = 0.000000001 
        /// </summary>
        /// <param name="a">The values [a0...am] of the parameters [A0...Am]</param>
        /// <param name="parameterIndex">The parameter index i of parameter <see cref="Ai"/></param>
        /// <param name="x">value[s] xu</param>
        /// <returns>the partial derivative around a[parameterIndex]</returns>
        public virtual double GetPartialDerivative(double x, double[] a, int parameterIndex)
        {
            // Central difference on a copy, so the caller's parameter array is left unchanged. The
            // error shrinks with eps squared, but a very small eps exposes floating-point
            // cancellation.
            double eps = 0.000000001;
            double[] newArray = new double[a.Length];
            for (int i = 0; i < a.Length; i++)
            {                
                newArray[i] = a[i];
            }

            // Calculate GetY() + epsilon
            newArray[parameterIndex] = a[parameterIndex] + eps;
            double yPlusEps = GetY(x, newArray);

            // Calculate GetY() - episilon
            newArray[parameterIndex] = a[parameterIndex] - eps;
            double yMinusEps = GetY(x, newArray);

            // Calc partial derivative
            double derivative = (yPlusEps - yMinusEps) / (2 * eps);

            return derivative;
        }


        public double[][] GenerateData(double[] a, double[] xValues)
        {
            double[] yValues = new double[xValues.Length];
        
            for (int i = 0; i < xValues.Length; i++)
            {   
                yValues[i] = GetY(xValues[i], a);
            }

            // The returned x row is the same array that was passed in, not a copy.
            return new double[][] {xValues, yValues};
        }
        

        #endregion
    }
}
