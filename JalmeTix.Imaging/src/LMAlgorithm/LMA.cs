using System;
using JalmeTix.Imaging.Algebra;

namespace JalmeTix.Imaging.LMAlgorithm
{
    /// <summary>
    /// Levenberg-Marquardt least-squares fit of an <see cref="ILMFunction"/> to data points
    /// {x, y}, minimising chi2 = sum of w * (y - f(x; a))^2 over the free parameters.
    /// </summary>
    public class LMA
    {
        private ILMFunction _function;
        private double[] _parameters;
        private double[] _incrementedParameters;
        private double[][] _dataPoints;
        private double[] _weights;
        private bool[] _isFree;
        private Matrix _alpha;
        private double[] _beta;
        private double _minDeltaChi2;
        private int _maxIterations;
        private double _lambda;

        /// <summary>
        /// Sets up a fit.
        /// </summary>
        /// <param name="function">The curve to fit.</param>
        /// <param name="parameters">Initial parameters; the fit updates this array in place.</param>
        /// <param name="dataPoints">dataPoints[0] holds the x values, dataPoints[1] the y values.</param>
        /// <param name="weights">Weight of each point; null weighs every point 1.</param>
        /// <param name="isFree">One flag per parameter: true to fit it, false to keep it fixed.</param>
        /// <param name="alpha">Square working matrix, one row and column per parameter.</param>
        /// <param name="minDeltaChi2">Stop when chi2 changes by less than this.</param>
        /// <param name="maxIterations">Stop after this many iterations.</param>
        public LMA(ILMFunction function, double[] parameters, double[][] dataPoints, double[] weights, bool[] isFree, Matrix alpha, double minDeltaChi2, int maxIterations)
        {
            _function = function;
            _parameters = parameters;
            _incrementedParameters = new double[parameters.Length];
            _dataPoints = dataPoints;
            _weights = weights;
            if (_weights == null)
            {
                _weights = new double[dataPoints[0].Length];
                for (int i = 0; i < _weights.Length; i++)
                {
                    _weights[i] = 1.0;
                }
            }
            _isFree = isFree;
            _alpha = alpha;
            _beta = new double[parameters.Length];
            _minDeltaChi2 = minDeltaChi2;
            _maxIterations = maxIterations;
            _lambda = 0.001;
        }

        /// <summary>
        /// The fitted parameters (the array passed to the constructor).
        /// </summary>
        public double[] Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Runs the fit. A step that lowers chi2 is kept and lambda divided by 10; otherwise it
        /// is dropped and lambda multiplied by 10.
        /// </summary>
        public void Fit()
        {
            int iterationCount = 0;
            double chi2 = CalculateChi2(_parameters);
            do
            {
                UpdateAlphaAndBeta();
                double[] delta = SolveDelta();
                for (int i = 0; i < _parameters.Length; i++)
                {
                    _incrementedParameters[i] = _parameters[i] + delta[i];
                }
                double incrementedChi2 = CalculateChi2(_incrementedParameters);

                double previousChi2 = chi2;
                if (incrementedChi2 < chi2)
                {
                    Array.Copy(_incrementedParameters, _parameters, _parameters.Length);
                    chi2 = incrementedChi2;
                    _lambda /= 10.0;
                }
                else
                {
                    _lambda *= 10.0;
                }
                iterationCount++;

                if (Math.Abs(previousChi2 - incrementedChi2) < _minDeltaChi2)
                {
                    break;
                }
            } while (iterationCount < _maxIterations);
        }

        private double CalculateChi2(double[] a)
        {
            double chi2 = 0;
            for (int i = 0; i < _dataPoints[0].Length; i++)
            {
                double dy = _dataPoints[1][i] - _function.GetY(_dataPoints[0][i], a);
                chi2 += _weights[i] * dy * dy;
            }
            return chi2;
        }

        /// <summary>
        /// alpha = J^T W J with its diagonal scaled by (1 + lambda), and beta = J^T W (y - f). A
        /// fixed parameter gets a unit row and column in alpha and zero in beta, so it never moves.
        /// </summary>
        private void UpdateAlphaAndBeta()
        {
            int numParams = _parameters.Length;
            int numPoints = _dataPoints[0].Length;
            double[] residuals = new double[numPoints];
            for (int i = 0; i < numPoints; i++)
            {
                residuals[i] = _dataPoints[1][i] - _function.GetY(_dataPoints[0][i], _parameters);
            }

            double[][] derivatives = new double[numParams][];
            for (int k = 0; k < numParams; k++)
            {
                derivatives[k] = new double[numPoints];
                if (_isFree[k])
                {
                    for (int i = 0; i < numPoints; i++)
                    {
                        derivatives[k][i] = _function.GetPartialDerivative(_dataPoints[0][i], _parameters, k);
                    }
                }
            }

            for (int k = 0; k < numParams; k++)
            {
                for (int l = 0; l < numParams; l++)
                {
                    double sum = 0;
                    if (_isFree[k] && _isFree[l])
                    {
                        for (int i = 0; i < numPoints; i++)
                        {
                            sum += _weights[i] * derivatives[k][i] * derivatives[l][i];
                        }
                        if (k == l)
                        {
                            sum *= 1.0 + _lambda;
                        }
                    }
                    else if (k == l)
                    {
                        sum = 1.0;
                    }
                    _alpha[k, l] = sum;
                }

                double betaSum = 0;
                if (_isFree[k])
                {
                    for (int i = 0; i < numPoints; i++)
                    {
                        betaSum += _weights[i] * residuals[i] * derivatives[k][i];
                    }
                }
                _beta[k] = betaSum;
            }
        }

        /// <summary>
        /// Solves alpha * delta = beta.
        /// </summary>
        private double[] SolveDelta()
        {
            Matrix delta = _alpha.Inverse() * new Matrix(_beta, _beta.Length);
            double[] result = new double[_parameters.Length];
            for (int k = 0; k < result.Length; k++)
            {
                result[k] = delta[k, 0];
            }
            return result;
        }
    }
}
