using System;
using JalmeTix.Imaging.CoreException;

namespace JalmeTix.Imaging.PointModel
{
    /// <summary>
    /// The Levenberg-Marquardt fitting algorithm.
    /// </summary>
    public class LevenbergMarquardt
    {
        #region objects

        // The function object to calculate the residuals, chi-square, the Metric etc.
        private HuberFunction _function;

        // Iteration counters.
        private int _iterationCount;

        // Holds the fitting parameters.
        private double[] _parameters;

        // Holds the updated fitting parameters.
        private double[] _incrementedParameters;

        // The x/y points of the data set to be fitted.
        private float[][] _dataPoints;
        private int _dataPointsLength;

        // Edge Detected image, for lookup what are pixels
        private int[] _distMap;

        // Chi-square parameters.
        private double _chi2;
        private double _incrementedChi2;

        // This is the "turning knob" of the algorithm. We mainly use it to damp changes
        // in Chi2 that are overshooting due to the large change in parameters. It
        // can also adjust how different methods are weighted once we discuss other
        // fitting methods Q.10.14.16 and Q.10.14.17
        private double _lambda;

        // This is the "dumping" factor of the algorithm that damps the change in lambda
        // and prevents it from changing too fast.
        private double _dampLambda;

        // The Jacobian Matrix at position i,a.
        private double[][] _jacobian;
        private int _jacobianRows;
        private int _jacobianCols;

        // Holds the curvature matrix.
        private double[][] _metric;
        private int _metricRows;
        private int _metricCols;

        // Holds the inverse of the curvature matrix.
        private double[][] _metricI;

        // Chi-gradient vector in N dimensions answers the question: "which way is
        // down hill in chi-squared space".
        private double[] _cost;

        // Holds the residuals calculated from f(x|a) - data y.
        private double[] _residuals;
        private double[] _residualsCopy;

        // Convergence criteria. When achieved, stop the algorithm.
        private double _minDeltaChi2 = 1e-30f;
        private int _maxIterations = 100;

        // Did the algorithm converge?
        private bool _success;
        private bool _stepAccepted;

        #endregion objects

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LevenbergMarquardt"/> class.
        /// </summary>
        /// <param name="func">The function.</param>
        /// <param name="parameters">The initial parameters.</param>
        /// <param name="datapoints">The data points for fitting.</param>
        /// <param name="distMap">The distance map used for lookup.</param>
        /// <param name="argDeltaChi2">The minimum change in chi2.</param>
        /// <param name="argMaxIter">The maximum number of iterations.</param>
        public LevenbergMarquardt(
            HuberFunction func,
            double[] parameters,
            float[][] datapoints,
            int[] distMap,
            float argDeltaChi2,
            int argMaxIter)
        {
            // Requires datapoints[0] to hold the x coordinates and datapoints[1] the y
            // coordinates, both of the same length; each point becomes one residual and one
            // Jacobian row.
            _dataPointsLength = datapoints[0].Length;
            // Set up all working classes and objects.
            _function = func;
            // The caller's array is kept, not copied, so accepted steps overwrite the caller's
            // initial parameters in place.
            _parameters = parameters;
            _incrementedParameters = new double[parameters.Length];
            _dataPoints = datapoints;
            _minDeltaChi2 = argDeltaChi2;
            _maxIterations = argMaxIter;
            // Starts close to Gauss-Newton; each rejected step multiplies lambda by 10 and each
            // accepted step divides it by 10, so 0.001 turns into 0.01 after one rejection.
            _lambda = (float)0.001;
            _dampLambda = 10.0;
            _dataPointsLength = _dataPoints[0].Length;
            _distMap = distMap;
            _jacobianRows = _dataPointsLength;
            _jacobianCols = parameters.Length;

            _jacobian = new double[_jacobianRows][];
            for (int i = 0; i < _jacobianRows; i++)
                _jacobian[i] = new double[_jacobianCols];

            _metricRows = parameters.Length;
            _metricCols = parameters.Length;

            _metric = new double[_metricRows][];
            for (int i = 0; i < _metricRows; i++)
                _metric[i] = new double[_metricCols];

            _metricI = new double[parameters.Length][];
            for (int i = 0; i < _metricRows; i++)
                _metricI[i] = new double[_metricCols];

            _cost = new double[parameters.Length];

            _residuals = new double[_jacobianRows];
            _residualsCopy = new double[_jacobianRows];

            _success = false;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public double[] Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Gets the iteration count.
        /// </summary>
        /// <value>The iterations.</value>
        public int Iterations
        {
            get { return _iterationCount; }
        }

        /// <summary>
        /// Gets the chi2.
        /// </summary>
        /// <value>The chi2.</value>
        public double Chi2
        {
            get { return _chi2; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="LevenbergMarquardt"/> is success.
        /// </summary>
        /// <value><c>true</c> if success; otherwise, <c>false</c>.</value>
        public bool Success
        {
            get { return _success; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Iterates this instance.
        /// </summary>
        public void Iterate()
        {
            _iterationCount = 0;
            _stepAccepted = false;

            // The residuals must match _parameters before the first Jacobian and cost are built;
            // later iterations rely on the restore or the accept step to keep them matching.
            CalculateResiduals(_parameters);

            // The first Jacobian is built here, and after that only when a step has been accepted.
            CalculateJacobian();
            do
            {
                // store a copy of the residuals.
                Array.Copy(_residuals, _residualsCopy, _residuals.Length);
                // Calculate Chi2 with the existing residuals.
                _chi2 = CalculateChi2();
                // If the step was accepted (see below), we store that state so
                // that the Jacobian is calculated again. When a step is
                // rejected, the Jacobian need not be calculated again. This was
                // mentioned also in the Gnuplot source code that the author of
                // this code found online.
                if (_stepAccepted) { CalculateJacobian(); }

                // The metric takes the current lambda on its diagonal, so it is rebuilt on every
                // pass, including passes after a rejected step.
                CalculateMetricAndCost();

                // This call overwrites _residuals with the trial residuals, so the branch below
                // has to restore or keep them.
                _incrementedChi2 = CalculateIncrementedChi2();

                // This is the Levenberg part of the algorithm. Here we decide whether to
                // follow the approach of Gauss-Newton or Gradient-Descent, or play some
                // mixture back and forth between them depending on the success of the method.
                // Large values of lambda signify the gradient descent method (ready for
                // nonlinear systems) while small values imply the Gauss-Newton method
                // (works best when we are in the neighborhood of the minimum).
                if (_incrementedChi2 >= _chi2)
                {
                    _stepAccepted = false;
                    _lambda *= _dampLambda;
                    // On rejection the residuals for the unchanged parameters come back from the
                    // copy, which keeps the cost vector on the next pass consistent with
                    // _parameters.
                    Array.Copy(_residualsCopy, _residuals, _residuals.Length);
                }
                else
                {
                    _stepAccepted = true;
                    _lambda /= _dampLambda;
                    // On acceptance _residuals already holds the residuals for these parameters,
                    // because of the trial evaluation above.
                    Array.Copy(_incrementedParameters, _parameters, _parameters.Length);
                }

                // Update the iterator count.
                _iterationCount++;

                // Eventually this algorithm is going to converge, hopefully.
                _success = Math.Abs(_chi2 - _incrementedChi2) < _minDeltaChi2;
            } while (!Stop());
            // iterate until convergance criteria are met
        }

        /// <summary>
        /// Wraps up all the stopping criteria as one function
        /// </summary>
        /// <returns>True when we want to break the iteration.</returns>
        public bool Stop() { return (Math.Abs(_chi2 - _incrementedChi2) < _minDeltaChi2) || (_iterationCount > _maxIterations); }

        #endregion

        #region Private Methods

        #region Calculate Residuals and Chi2.

        /// <summary>
        /// Calculates the residuals.
        /// </summary>
        /// <param name="arrayParams">The parameters to be used.</param>
        private void CalculateResiduals(double[] arrayParams)
        {
            float[] pArray = new float[2]; // set up a placeholder for an x data point.

            for (int i = 0; i < _dataPointsLength; i++)
            {
                pArray[0] = _dataPoints[0][i];
                pArray[1] = _dataPoints[1][i];

                _residuals[i] = _function.GetFunctionValue(pArray, arrayParams, _distMap);
            }
        }

        /// <summary>
        /// Calculates the Chi2.
        /// </summary>
        /// <returns>The Chi2 value.</returns>
        private double CalculateChi2()
        {
            double thisErr = 0.0;
            for (int i = 0; i < _dataPointsLength; i++)
            {
                thisErr = (_residuals[i] * _residuals[i]) + thisErr;
            }

            // Halving gives the usual one-half sum of squares; for residuals 3 and 4 this returns
            // (9 + 16) / 2 = 12.5.
            return (thisErr / 2);
        }

        #endregion Calculate Residuals and Chi2.

        #region Calculate Jacobian

        /// <summary>
        /// Calculates the Jacobian.
        /// </summary>
        private void CalculateJacobian()
        {
            float[] pArray = new float[2];  // Placeholder for data points x.

            // Build the Jacobian matrix. Since the partial derivative equations may be
            // complicated or impossible to work out, we can do the full n-point first
            // order approximation numerically:
            //
            //                   dY(x)     f(x|(p1+d1,p2, ..., pM) - f(x|p1-d1,p2, ..., pM)
            // Jacobian(x)_1 =   _____  =  ________________________________________________
            //                   dp1       2 * d1
            //

            // Go over all data points
            for (int i = 0; i < _dataPointsLength; i++)
            {
                // Initialize array with data point i
                pArray[0] = _dataPoints[0][i];
                pArray[1] = _dataPoints[1][i];

                // Calculate the partial derivative.
                for (int k = 0; k < _jacobianCols; k++)
                    _jacobian[i][k] = _function.GetPartialDerivative(pArray,
                        _parameters,
                        k,
                        _distMap);
            }
        }

        #endregion Calculate Jacobian

        #region Calculate Metric and Cost.

        /// <summary>
        /// Calculates the metric and cost.
        /// </summary>
        private void CalculateMetricAndCost()
        {
            GetMetric();
            GetCost();
        }

        #endregion Calculate Metric and Cost.

        #region Calculate Incremented Chi2

        /// <summary>
        /// Calculates the incremented chi2 by using the delta parameters
        /// </summary>
        /// <returns>The updated Chi squared</returns>
        private double CalculateIncrementedChi2()
        {
            double[] deltaParameters = GetDeltaParameters();

            // We only need to increment the parameters slightly.
            for (int i = 0; i < _parameters.Length; i++)
                _incrementedParameters[i] = _parameters[i] - deltaParameters[i];

            CalculateResiduals(_incrementedParameters);
            return CalculateChi2();
        }

        #endregion Calculate Incremented Chi2

        #region Get Matrices

        /// <summary>
        /// Gets the metric.
        /// </summary>
        private void GetMetric()
        {
            // See page 317 on the details how this matrix is built. This uses the Levenberg ideas
            // to build an improved G matrix.
            //
            //
            //
            //              Transposed Jacobian   Sum over all Data Points (row,col)
            //              o---------------- ---|-------------------------|
            //              |                     ||j(n,0) * Jacobian(n,0)|| => left
            //     Metric   | j1(0) * Jacobian(0) ||j(n,1) * Jacobian(n,0)|| => middle
            //  =  _______  | j2(0) * Jacobian(0) ||j(n,1) * Jacobian(n,1)|| => right
            //      m        | j3(0) * Jacobian(0) || =>  N times: j(N,M) * Jacobian(N,M)
            //              |                     ||                      ||
            //              |                     ||                      ||
            //              |                     ||j(n,M) * Jacobian(n,M)||
            //              o-----------------------------------------------o
            //
            //
            //

            // Modified to improve the off-diagonal dependence of the Metric and accelerate convergance
            // if (i == j) metric[i][j] = metric[i][j] + lambda else metric[i][j] = metric[i][j]
            // This also improves the convergance of the algorithm.
            double[][] jacobianTranspose = Transpose(_jacobian, _jacobianRows, _jacobianCols);
            // Builds J^T J with lambda added to the diagonal only, which keeps the matrix
            // invertible while lambda is positive.
            double el = 0;

            int j = 0;

            #region matrix_multi
            int rows_p = _parameters.Length;
            int cols_jacobianT = jacobianTranspose[0].Length;

            for (int mi = 0; mi < rows_p; mi++)
            {
                j = 0;
                // The row is reallocated on every call, so a reference to the old rows does not
                // see the new values.
                _metric[mi] = new double[_parameters.Length];
                do
                {
                    el = 0;
                    for (int i = 0; i < cols_jacobianT; i++)
                    {
                        // jacobianTranspose[mi][i] equals _jacobian[i][mi], so this sum is the
                        // (mi, j) entry of J^T J over all data points.
                        el = el + jacobianTranspose[mi][i] * _jacobian[i][j];
                    }

                    if (mi == j)
                        _metric[mi][j] = (el + _lambda);
                    else _metric[mi][j] = el;

                    j++;
                } while (j < _parameters.Length);
            }
            #endregion
        }

        /// <summary>
        /// Gets the cost.
        /// </summary>
        private void GetCost()
        {
            // see page 316 on how to build this matrix.
            // Multiply the transpose Jacobian matrix with the residual for all parameters to obtain the chi-square vector
            double[][] jacobianTranspose = Transpose(_jacobian, _jacobianRows, _jacobianCols);
            double el = 0;
            #region matrix_multi
            int rows_p = _parameters.Length;
            int cols_jacobianT = jacobianTranspose[0].Length;

            for (int mi = 0; mi < rows_p; mi++)
            {
                el = 0;
                for (int i = 0; i < cols_jacobianT; i++)
                {
                    // Uses whatever residuals are current; they must belong to _parameters and not
                    // to the last trial parameters.
                    el = el + jacobianTranspose[mi][i] * _residuals[i];
                }

                _cost[mi] = el;
            }
            #endregion matrix_multi
        }

        /// <summary>
        /// Gets the delta parameters.
        /// </summary>
        /// <returns>The updated parameters</returns>
        private double[] GetDeltaParameters()
        {
            // Takes the inverse of the Metric matrix and the parameter vector
            // to obtain the parameter shift vector of the Levenberg-Marquardt method
            double[] deltaParameters = new double[_parameters.Length];

            GetMetricInverse();
            double el = 0;
            #region matrix_prod
            int rows_metricI = _parameters.Length;
            int cols_cost = _parameters.Length;
            for (int mi = 0; mi < rows_metricI; mi++)
            {
                el = 0;
                for (int i = 0; i < cols_cost; i++)
                {
                    el = el + _metricI[mi][i] * _cost[i];
                }
                deltaParameters[mi] = el;
            }
            #endregion matrix_prod
            return deltaParameters;
        }

        /// <summary>
        /// Gets the metric inverse.
        /// </summary>
        private void GetMetricInverse()
        {
            // See page 721 for details on how this matrix is built and how it is used.
            // 15.4
            // This represents a stand alone implementation of the Gauss-Jordan algorithm.
            double big, dummy, pivinv;
            // Gauss-Jordan with full pivoting. The inverse is built in place in _metricI, and
            // _metric is left untouched.
            int irow = 0, icol = 0;
            int n = _parameters.Length;

            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    _metricI[i][j] = _metric[i][j];
                }
            }
            int[] indxc = new int[n],
                  indxr = new int[n],
                  ipiv = new int[n];

            // fill ipiv and loop over all columns.
            for (int i = 0; i < ipiv.Length; i++)
            {
                ipiv[i] = 0;
            }
            for (int i = 0; i < n; i++)
            {
                // This is the main loop over the columns to be reduced.
                // Look for the largest pivot element.
                big = 0.0;
                for (int j = 0; j < n; j++)
                {
                    if (ipiv[j] != 1)
                    {
                        for (int k = 0; k < n; k++)
                        {
                            // Only columns that have not been pivoted yet can be chosen; ipiv
                            // marks the columns already used.
                            if (ipiv[k] == 0)
                            {
                                if (Math.Abs(_metricI[j][k]) >= big)
                                {
                                    big = Math.Abs(_metricI[j][k]);
                                    irow = j;
                                    icol = k;
                                }
                            }
                        }
                    }
                }

                // A column chosen twice would push ipiv above 1. That only happens in degenerate
                // cases, which the zero-pivot check below catches.
                ++(ipiv[icol]);

                // Interchange columns and rows not to get zero on diagonal.
                if (irow != icol)
                {
                    for (int col = 0; col < n; col++)

                    {
                        dummy = _metricI[irow][col];
                        _metricI[irow][col] = _metricI[icol][col];
                        _metricI[icol][col] = dummy;
                    }
                }

                indxr[i] = irow; // Want to divide the row by the largest element. Also want this thing not to explode
                indxc[i] = icol;
                // An exact zero pivot aborts the whole fit with an exception. Near-zero pivots
                // still go through.
                if (_metricI[icol][icol] == 0.0)// Singular.
                {
                    throw new EvrimexCoreException("Matrix in LM is Singular");
                }

                pivinv = 1.0 / _metricI[icol][icol];
                // The pivot slot is set to 1 before the row is scaled, so after scaling it holds
                // 1/pivot, as in-place inversion needs.
                _metricI[icol][icol] = 1.0;
                for (int l = 0; l < n; l++)
                {
                    _metricI[icol][l] *= pivinv;
                }

                for (int row = 0; row < n; row++)
                {
                    if (row != icol) // Reduce the rows.
                    {
                        dummy = _metricI[row][icol];
                        // The slot is zeroed first for the same reason, so the subtraction leaves
                        // -dummy/pivot there, which is the inverse entry.
                        _metricI[row][icol] = 0.0;
                        for (int l = 0; l < n; l++)
                            _metricI[row][l] -= _metricI[icol][l] * dummy;
                    }
                }
            } // The main loop and end quit time... EXIT!

            // Split into pairs of swaps
            for (int k = n - 1; k >= 0; k--)
            {
                // Row swaps made during pivoting become column swaps undone in reverse order,
                // which recovers the inverse of the unpermuted matrix.
                if (indxr[k] != indxc[k])
                {
                    for (int row = 0; row < n; row++)
                    {
                        double temp = _metricI[row][indxr[k]];
                        _metricI[row][indxr[k]] = _metricI[row][indxc[k]];
                        _metricI[row][indxc[k]] = temp;
                    }
                }
            }
        }

        #endregion Get Matrices

        #region Misc.

        /// <summary>
        /// Transposes the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The transposed matrix</returns>
        private double[][] Transpose(double[][] input, int rowsInput, int colsInput)
        {
            var outPut = new double[colsInput][];
            for (int i = 0; i < colsInput; i++)
            {
                outPut[i] = new double[rowsInput];
                for (int x = 0; x < rowsInput; x++)
                {
                    outPut[i][x] = input[x][i];
                }
            }
            return (outPut);
        }

        #endregion

        #endregion Private Methods
    }
}
