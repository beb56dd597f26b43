// Stand-in for Emgu CV's colour types, term criteria and key points (Emgu.CV.Structure), the enums of Emgu.CV.CvEnum
// and the array interfaces, as JalmeTix.Imaging.Android uses them. Written from its callers; the work is done in managed code.
using System.Drawing;

namespace Emgu.CV
{
    public interface IInputArray
    {
    }

    public interface IOutputArray : IInputArray
    {
    }

    public interface IColor
    {
        int Dimension { get; }
    }
}

namespace Emgu.CV.Structure
{
    public struct Gray : IColor
    {
        public int Dimension => 1;
    }

    public struct Rgb : IColor
    {
        public int Dimension => 3;
    }

    public struct Bgr : IColor
    {
        public int Dimension => 3;
    }

    public struct MCvTermCriteria
    {
        public MCvTermCriteria(int maxIteration)
        {
            MaxIter = maxIteration;
            Epsilon = 0;
        }

        public int MaxIter;

        public double Epsilon;
    }

    public struct MKeyPoint
    {
        public PointF Point;

        public float Response;
    }
}

namespace Emgu.CV.CvEnum
{
    public enum Inter
    {
        Nearest = 0,
        Linear = 1,
        Cubic = 2
    }

    public enum HomographyMethod
    {
        Default = 0,
        Ransac = 8
    }
}

namespace Emgu.CV.Util
{
    /// <summary>Placeholder: JalmeTix.Imaging.Android imports this namespace but uses nothing from it.</summary>
    internal static class UtilNamespace
    {
    }
}
