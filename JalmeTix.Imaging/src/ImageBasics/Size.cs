/*
 * Holds a pixel width and height fixed at construction; Point2D.IsPointInImage checks coordinates
 * against them.
 */
namespace JalmeTix.Imaging.ImageBasics
{
    /// <summary>
    /// Image size in pixels.
    /// </summary>
    public class Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}
