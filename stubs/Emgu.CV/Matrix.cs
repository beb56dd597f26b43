// Stand-in for Emgu CV's Matrix<T> and Mat as JalmeTix.Imaging.Android uses them: a rows x cols array with an indexer, a column and its
// sum, and the copy of a computed result into a matrix.
using System;

namespace Emgu.CV
{
    public class Matrix<TDepth> : IOutputArray
        where TDepth : struct
    {
        public Matrix(int rows, int cols)
        {
            Data = new TDepth[rows, cols];
        }

        public TDepth[,] Data { get; }

        public int Rows => Data.GetLength(0);

        public int Cols => Data.GetLength(1);

        public TDepth this[int row, int col]
        {
            get => Data[row, col];
            set => Data[row, col] = value;
        }

        public double Sum
        {
            get
            {
                double sum = 0;
                foreach (TDepth v in Data)
                {
                    sum += Convert.ToDouble(v);
                }

                return sum;
            }
        }

        public Matrix<TDepth> GetCol(int col)
        {
            var column = new Matrix<TDepth>(Rows, 1);
            for (int i = 0; i < Rows; i++)
            {
                column.Data[i, 0] = Data[i, col];
            }

            return column;
        }

    }

    /// <summary>A computed result: rows x cols doubles (empty when there is none).</summary>
    public class Mat : IInputArray, IOutputArray
    {
        private readonly double[,] _data;

        internal Mat(double[,] data)
        {
            _data = data;
        }

        public bool IsEmpty => _data == null;

        /// <summary>Copies the values into a matrix of the same size; an empty Mat leaves it as it is.</summary>
        public void CopyTo(IOutputArray m)
        {
            if (_data == null)
            {
                return;
            }

            if (m is Matrix<double> md)
            {
                for (int i = 0; i < _data.GetLength(0); i++)
                {
                    for (int j = 0; j < _data.GetLength(1); j++)
                    {
                        md[i, j] = _data[i, j];
                    }
                }

                return;
            }

            throw new NotSupportedException("The stand-in copies a Mat into a Matrix<double> only");
        }
    }
}
