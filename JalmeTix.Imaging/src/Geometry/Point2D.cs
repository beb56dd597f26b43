using JalmeTix.Imaging.ImageBasics;

namespace JalmeTix.Imaging.Geometry
{
    /// <summary>
    /// Integer pixel position.
    /// </summary>
    public class Point2D
    {
        public Point2D(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        /// <summary>
        /// True when the pixel lies inside an image of the given size, so it can index a
        /// row-major buffer as Y * Width + X.
        /// </summary>
        public bool IsPointInImage(Size size)
        {
            return X >= 0 && Y >= 0 && X < size.Width && Y < size.Height;
        }
    }
}
