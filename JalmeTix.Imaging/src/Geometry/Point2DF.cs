namespace JalmeTix.Imaging.Geometry
{
    /// <summary>
    /// Point or vector with float coordinates.
    /// </summary>
    public class Point2DF
    {
        public Point2DF()
        {
        }

        public Point2DF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }
}
