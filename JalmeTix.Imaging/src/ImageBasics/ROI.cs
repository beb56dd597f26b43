namespace JalmeTix.Imaging.ImageBasics
{
    /// <summary>
    /// Rectangular region of an image: top-left corner (X, Y), width W and height H in pixels.
    /// </summary>
    public class ROI
    {
        public ROI(int x, int y, int w, int h)
        {
            X = x;
            Y = y;
            W = w;
            H = h;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int W { get; private set; }

        public int H { get; private set; }
    }
}
