// The Java class com.jalmetix.lmndk.LMNDK (and its NDK library) that LMNDKOp binds through JNI. It does not ship;
// this managed class plays it. Done for real where the callers show the model: the homography LM over the distance
// map (JalmeTix.Imaging's LevenbergMarquardt + HuberFunction), the polynomial baseline fit and the Gaussian fit (JalmeTix.Imaging's LMA).
// STAND-IN, not the maker's algorithm (its callers do not show it): the MFA fit and interpolation (the model profile
// at value p5, interpolated between the model's values, scaled by p0 + offset p1 + slope p3, shifted by p2 and
// stretched by p4 about the centre, fitted by weighted LM over the unmasked samples) and the profile alignment (the
// integer shift within a quarter of the length that best correlates the profile with the reference).
using System;
using Android.Runtime;
using Java.Nio;
using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.ImageBasics;
using JalmeTix.Imaging.LMAlgorithm;
using JalmeTix.Imaging.PointModel;

namespace Com.Jalmetix.Lmndk
{
    /// <summary>
    /// Keeps state between calls. initiateLM stores the points that iterateLM later fits. For
    /// profiles, MFAinitiateLM must come first because MFAsetValues and MFAsetProfiles size their
    /// reads from its row and column counts. MFAinterpolateProfile reads the profile kept by the
    /// latest MFAiterateLM, so calling it before any MFAiterateLM fails on a null array.
    /// </summary>
    [JavaClass("com/jalmetix/lmndk/LMNDK")]
    public class LMNDK
    {
        /// <summary>
        /// Iteration cap passed to every solver this class builds.
        /// </summary>
        private const int MaxIterations = 100;

        /// <summary>
        /// Planar model points: row 0 holds the x values and row 1 the y values, both nPoints long
        /// and narrowed to float.
        /// </summary>
        private float[][] _dataPoints;
        private int _width;
        private int _height;
        private double _chi2;

        private int _mfaLength;
        private int _mfaParams;
        /// <summary>
        /// Per-sample weight for the MFA fit, equal to (weight × mask)². For example, weight 0.5
        /// with mask 1 gives 0.25, and mask 0 gives 0, which drops the sample.
        /// </summary>
        private double[] _mfaWeights;
        private int _mfaRows;
        private int _mfaCols;
        /// <summary>
        /// Mode 1, once fit data is set, selects the linear per-sample model in ModelAt; any other
        /// mode interpolates between stored profiles.
        /// </summary>
        private int _mfaMode;
        private float[] _mfaValues;
        /// <summary>
        /// Row-major table of _mfaRows profiles, each _mfaCols samples long; row k is the profile
        /// at _mfaValues[k].
        /// </summary>
        private float[] _mfaProfiles;
        private double[] _mfaFit0;
        private double[] _mfaFit1;
        /// <summary>
        /// The profile measured by the latest MFAiterateLM, against which MFAinterpolateProfile
        /// reports its error.
        /// </summary>
        private double[] _lastProfile;

        /// <summary>
        /// dataPts holds all nPoints x values first, then all nPoints y values.
        /// </summary>
        public void initiateLM(int numParam, DoubleBuffer dataPts, int nPoints, int width, int height, double chi2)
        {
            _dataPoints = new[] { new float[nPoints], new float[nPoints] };
            for (int j = 0; j < nPoints; j++)
            {
                _dataPoints[0][j] = (float)dataPts.Get(j);
                _dataPoints[1][j] = (float)dataPts.Get(nPoints + j);
            }

            _width = width;
            _height = height;
            _chi2 = chi2;
        }

        /// <summary>
        /// The whole width × height map is copied first, because the solver takes a managed array.
        /// Buffers are read and written by absolute index, so their positions do not move.
        /// </summary>
        public void iterateLM(IntBuffer distMap, DoubleBuffer parameters)
        {
            var map = new int[_width * _height];
            for (int i = 0; i < map.Length; i++)
            {
                map[i] = distMap.Get(i);
            }

            // Exactly eight parameters: the homography with its last entry fixed, refined in place
            // in the same buffer.
            double[] p = Read(parameters, 8);
            var lm = new LevenbergMarquardt(new HuberFunction(new Size(_width, _height)), p, _dataPoints, map, (float)_chi2, MaxIterations);
            lm.Iterate();
            Write(lm.Parameters, parameters);
        }

        public bool fitBaseline(DoubleBuffer parameters, DoubleBuffer dataX, DoubleBuffer dataY, int nData, int order)
        {
            double[] p = Read(parameters, order + 1);
            var data = new[] { Read(dataX, nData), Read(dataY, nData) };
            // A polynomial of order + 1 coefficients, all free and unweighted, fitted to the (x,
            // y) samples. The method returns true on every path that does not throw.
            var lma = new LMA(new PolynomialFunction(p), p, data, null, Free(p.Length), new Matrix(p.Length, p.Length), 1e-30, MaxIterations);
            lma.Fit();
            Write(lma.Parameters, parameters);
            return true;
        }

        /// <summary>
        /// The x coordinates are the sample indices 0 … signalSize − 1. With paramsSize 4,
        /// GaussianFunction adds a[3] as a constant offset.
        /// </summary>
        public bool fitGaussian(DoubleBuffer signal, int signalSize, DoubleBuffer parameters, int paramsSize, bool offset)
        {
            double[] p = Read(parameters, paramsSize);
            var x = new double[signalSize];
            for (int i = 0; i < signalSize; i++)
            {
                x[i] = i;
            }

            var lma = new LMA(new GaussianFunction(), p, new[] { x, Read(signal, signalSize) }, null, Free(paramsSize), new Matrix(paramsSize, paramsSize), 1e-30, MaxIterations);
            lma.Fit();
            Write(lma.Parameters, parameters);
            return true;
        }

        public bool alignprofile(DoubleBuffer profile, DoubleBuffer reference, DoubleBuffer aligned, int size)
        {
            double[] p = Read(profile, size);
            double[] r = Read(reference, size);
            int bestShift = 0;
            double best = double.MinValue;
            // Tries every integer shift from −size/4 to size/4; size 8 tries −2 … 2. The strict
            // '>' keeps the first, most negative shift among ties.
            for (int shift = -size / 4; shift <= size / 4; shift++)
            {
                double c = 0;
                for (int i = 0; i < size; i++)
                {
                    // Indices past either end clamp to the edge sample, so a shifted profile
                    // repeats its end values rather than wrapping.
                    c += r[i] * p[Math.Min(size - 1, Math.Max(0, i + shift))];
                }

                if (c > best)
                {
                    best = c;
                    bestShift = shift;
                }
            }

            for (int i = 0; i < size; i++)
            {
                // For example, with bestShift 1, aligned[i] = p[i + 1], and aligned[size − 1]
                // repeats p[size − 1].
                aligned.Put(i, p[Math.Min(size - 1, Math.Max(0, i + bestShift))]);
            }

            return true;
        }

        public void MFAinitiateLM(int nProfile, int nParams, FloatBuffer mask, DoubleBuffer weights, int rowProfModel, int colProfModel, int mode)
        {
            _mfaLength = nProfile;
            _mfaParams = nParams;
            _mfaWeights = Read(weights, nProfile);
            for (int i = 0; i < nProfile; i++)
            {
                _mfaWeights[i] *= mask.Get(i);
                // A sample of zero variance gets an infinite weight from the caller: it counts as an ordinary one.
                _mfaWeights[i] = double.IsInfinity(_mfaWeights[i]) ? 1 : _mfaWeights[i] * _mfaWeights[i];
            }

            _mfaRows = rowProfModel;
            _mfaCols = colProfModel;
            _mfaMode = mode;
        }

        /// <summary>
        /// ModelAt's segment search expects these values in ascending order.
        /// </summary>
        public void MFAsetValues(FloatBuffer values)
        {
            _mfaValues = ReadFloats(values, _mfaRows);
        }

        public void MFAsetProfiles(FloatBuffer profiles)
        {
            _mfaProfiles = ReadFloats(profiles, _mfaRows * _mfaCols);
        }

        public void MFAsetVariances(FloatBuffer variances)
        {
        }

        /// <summary>
        /// Per-column intercept and slope used when mode is 1: the model at value v is fit0[i] +
        /// fit1[i]·v.
        /// </summary>
        public void MFAsetLinearModeFitData(DoubleBuffer fit0, DoubleBuffer fit1)
        {
            _mfaFit0 = Read(fit0, _mfaCols);
            _mfaFit1 = Read(fit1, _mfaCols);
        }

        /// <summary>
        /// Returns false when any fitted parameter is NaN, though the parameters are written back
        /// to the buffer either way.
        /// </summary>
        public bool MFAiterateLM(FloatBuffer profile, DoubleBuffer parameters)
        {
            double[] p = Read(parameters, _mfaParams);
            var x = new double[_mfaLength];
            var y = new double[_mfaLength];
            for (int i = 0; i < _mfaLength; i++)
            {
                x[i] = i;
                y[i] = profile.Get(i);
            }

            // Kept before fitting so MFAinterpolateProfile can compare against this profile.
            _lastProfile = y;

            var lma = new LMA(new MfaFunction(this), p, new[] { x, y }, _mfaWeights, Free(_mfaParams), new Matrix(_mfaParams, _mfaParams), 1e-30, MaxIterations);
            lma.Fit();
            Write(lma.Parameters, parameters);
            return !Array.Exists(lma.Parameters, double.IsNaN);
        }

        /// <summary>The fitted profile at the parameters, and its error against the last profile fitted.</summary>
        public void MFAinterpolateProfile(DoubleBuffer parameters, DoubleBuffer fitProfile, DoubleBuffer fitError)
        {
            double[] p = Read(parameters, _mfaParams);
            for (int i = 0; i < _mfaLength; i++)
            {
                double fitted = MfaY(i, p);
                fitProfile.Put(i, fitted);
                // The error is measured minus fitted, sample by sample.
                fitError.Put(i, _lastProfile[i] - fitted);
            }
        }

        /// <summary>The model profile at value v, sample position t (piecewise: between the two nearest values; linear: the per-sample fit).</summary>
        private double Model(double v, double t)
        {
            // Linear interpolation between neighbouring samples. For example, t = 3.25 gives
            // 0.75·ModelAt(v, 3) + 0.25·ModelAt(v, 4).
            int i0 = (int)Math.Floor(t);
            double ft = t - i0;
            return (1 - ft) * ModelAt(v, i0) + ft * ModelAt(v, i0 + 1);
        }

        private double ModelAt(double v, int i)
        {
            // Clamping means positions beyond either end repeat the edge sample of the model.
            i = Math.Min(_mfaCols - 1, Math.Max(0, i));
            if (_mfaMode == 1 && _mfaFit0 != null)
            {
                return _mfaFit0[i] + _mfaFit1[i] * v;
            }

            // Finds the segment k with values[k] … values[k + 1] containing v, capped at _mfaRows
            // − 2 so k + 1 stays valid. With values {0, 10, 20}, v = 15 gives k = 1.
            int k = 0;
            while (k < _mfaRows - 2 && v > _mfaValues[k + 1])
            {
                k++;
            }

            // Must be checked before the division below, which would read _mfaValues[1] past a
            // one-row table.
            if (_mfaRows == 1)
            {
                return _mfaProfiles[i];
            }

            double f = (v - _mfaValues[k]) / (_mfaValues[k + 1] - _mfaValues[k]);
            // Clamping f stops extrapolation. With values {0, 10, 20}, v = 25 gives f = 1.5,
            // clamped to 1, which returns row 2 exactly.
            f = Math.Min(1, Math.Max(0, f));
            return (1 - f) * _mfaProfiles[k * _mfaCols + i] + f * _mfaProfiles[(k + 1) * _mfaCols + i];
        }

        private double MfaY(double x, double[] a)
        {
            // a[4] stretches about the centre and a[2] shifts. For example, with length 9 the
            // centre is 4, and a[4] = 2, a[2] = 0 maps x = 5 to t = 6.
            double centre = (_mfaLength - 1) / 2.0;
            double t = (x - centre) * a[4] + centre + a[2];
            // With five or fewer parameters, the model is read at value 0.
            return a[0] * Model(a.Length > 5 ? a[5] : 0, t) + a[1] + a[3] * x;
        }

        private static bool[] Free(int n)
        {
            var free = new bool[n];
            for (int i = 0; i < n; i++)
            {
                free[i] = true;
            }

            return free;
        }

        /// <summary>
        /// Absolute reads from index 0, so the buffer's position is ignored and left unchanged.
        /// </summary>
        private static double[] Read(DoubleBuffer buffer, int n)
        {
            var values = new double[n];
            for (int i = 0; i < n; i++)
            {
                values[i] = buffer.Get(i);
            }

            return values;
        }

        private static float[] ReadFloats(FloatBuffer buffer, int n)
        {
            var values = new float[n];
            for (int i = 0; i < n; i++)
            {
                values[i] = buffer.Get(i);
            }

            return values;
        }

        private static void Write(double[] values, DoubleBuffer buffer)
        {
            for (int i = 0; i < values.Length; i++)
            {
                buffer.Put(i, values[i]);
            }
        }

        /// <summary>a0 exp(-(x - a1)^2 / (2 a2)^2) [+ a3], the model of Analyser.FitGaussian's residuals.</summary>
        private sealed class GaussianFunction : LMFunction
        {
            public override double GetY(double x, double[] a)
            {
                // At x = a1 ± 2·a2 the exponent is −1, so the curve is a0/e.
                double g = a[0] * Math.Exp(-Math.Pow(x - a[1], 2) / Math.Pow(2 * a[2], 2));
                return a.Length > 3 ? g + a[3] : g;
            }
        }

        /// <summary>
        /// Routes LMA's evaluations to the owner's MfaY, so each fit sees the profiles, values and
        /// mode set on that instance.
        /// </summary>
        private sealed class MfaFunction : LMFunction
        {
            private readonly LMNDK _owner;

            public MfaFunction(LMNDK owner)
            {
                _owner = owner;
            }

            public override double GetY(double x, double[] a)
            {
                return _owner.MfaY(x, a);
            }
        }
    }
}
