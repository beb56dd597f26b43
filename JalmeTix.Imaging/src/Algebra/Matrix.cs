/*
 * Stores a fixed-size grid of doubles and offers construction, identity, deep copy, inverse and
 * product. Inverse works on a clone, so the matrix itself is unchanged; it applies the same row
 * operations to an identity matrix, which turns into the inverse. Product always allocates a new
 * matrix. A non-square or singular inverse raises EvrimexCoreException, and mismatched product
 * dimensions raise ArgumentException.
 */
using System;
using JalmeTix.Imaging.CoreException;

namespace JalmeTix.Imaging.Algebra
{
    /// <summary>
    /// Dense matrix of doubles, indexed [row, column].
    /// </summary>
    public class Matrix
    {
        private double[,] _a;

        /// <summary>
        /// An m by n matrix of zeros.
        /// </summary>
        public Matrix(int m, int n)
        {
            _a = new double[m, n];
        }

        /// <summary>
        /// An m-row matrix from values packed column by column; three values with m = 3 give a
        /// 3x1 column vector.
        /// </summary>
        public Matrix(double[] vals, int m)
        {
            // Integer division: values beyond the last whole column are ignored, so 7 values with
            // m = 2 give a 2x3 matrix and vals[6] is unused.
            int n = vals.Length / m;
            _a = new double[m, n];
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    // Column-major unpacking: with m = 2, vals {1,2,3,4} give row 0 = {1,3} and
                    // row 1 = {2,4}.
                    _a[i, j] = vals[i + j * m];
                }
            }
        }

        public int RowDimension
        {
            get { return _a.GetLength(0); }
        }

        public int ColumnDimension
        {
            get { return _a.GetLength(1); }
        }

        public double this[int i, int j]
        {
            get { return _a[i, j]; }
            set { _a[i, j] = value; }
        }

        /// <summary>
        /// An m by n matrix with ones on the diagonal and zeros elsewhere.
        /// </summary>
        public static Matrix Identity(int m, int n)
        {
            Matrix identity = new Matrix(m, n);
            // Min(m, n) puts ones only on the leading diagonal of a non-square result; 2x3 gives
            // [1 0 0; 0 1 0].
            for (int i = 0; i < Math.Min(m, n); i++)
            {
                identity[i, i] = 1.0;
            }
            return identity;
        }

        /// <summary>
        /// A deep copy that shares no storage with this matrix.
        /// </summary>
        public Matrix Copy()
        {
            Matrix copy = new Matrix(RowDimension, ColumnDimension);
            // Array.Copy walks a multidimensional array in row-major order, so every element is
            // copied.
            Array.Copy(_a, copy._a, _a.Length);
            return copy;
        }

        /// <summary>
        /// Inverse of a square matrix by Gauss-Jordan elimination with partial pivoting.
        /// </summary>
        public Matrix Inverse()
        {
            int n = RowDimension;
            if (ColumnDimension != n)
            {
                throw new EvrimexCoreException("Matrix must be square to be inverted");
            }

            double[,] a = (double[,])_a.Clone();
            Matrix inverse = Identity(n, n);
            double[,] b = inverse._a;

            // Example: [[2,1],[4,3]] swaps in the 4 as pivot, eliminates column 0, then column 1,
            // and b ends as [[1.5,-0.5],[-2,1]].
            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                // Partial pivoting picks the largest absolute value at or below the diagonal,
                // which keeps the row multipliers at magnitude 1 or less.
                for (int row = col + 1; row < n; row++)
                {
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = row;
                    }
                }
                // Only an exact zero is rejected; a nearly singular matrix passes and yields very
                // large entries.
                if (a[pivot, col] == 0.0)
                {
                    throw new EvrimexCoreException("Matrix is singular");
                }
                if (pivot != col)
                {
                    SwapRows(a, pivot, col);
                    SwapRows(b, pivot, col);
                }

                // Scales the pivot row so the pivot becomes 1, and applies the same scaling to b.
                double pivotInv = 1.0 / a[col, col];
                for (int j = 0; j < n; j++)
                {
                    a[col, j] *= pivotInv;
                    b[col, j] *= pivotInv;
                }

                // Clears the column in every other row, above as well as below, so no back
                // substitution is needed.
                for (int row = 0; row < n; row++)
                {
                    double factor = a[row, col];
                    if (row == col || factor == 0.0)
                    {
                        continue;
                    }
                    for (int j = 0; j < n; j++)
                    {
                        a[row, j] -= factor * a[col, j];
                        b[row, j] -= factor * b[col, j];
                    }
                }
            }
            return inverse;
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            if (left.ColumnDimension != right.RowDimension)
            {
                throw new ArgumentException("Matrix inner dimensions must agree");
            }
            int m = left.RowDimension;
            int inner = left.ColumnDimension;
            int n = right.ColumnDimension;
            Matrix product = new Matrix(m, n);
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < inner; k++)
                    {
                        sum += left._a[i, k] * right._a[k, j];
                    }
                    product._a[i, j] = sum;
                }
            }
            return product;
        }

        /// <summary>
        /// Swaps whole rows across every column; it is called on both a and b so the two stay in
        /// step.
        /// </summary>
        private static void SwapRows(double[,] a, int r1, int r2)
        {
            for (int j = 0; j < a.GetLength(1); j++)
            {
                double tmp = a[r1, j];
                a[r1, j] = a[r2, j];
                a[r2, j] = tmp;
            }
        }
    }
}
