// Stand-in for Mono.Android's Android.Util: the log (written to standard error), display metrics and dimension
// conversion.
using System;

namespace Android.Util
{
    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }

    public static class Log
    {
        private static readonly object _lock = new object();

        public static int Debug(string tag, string msg)
        {
            return Write("D", tag, msg);
        }

        public static int Error(string tag, string msg)
        {
            return Write("E", tag, msg);
        }

        public static int Error(string tag, string msg, Exception tr)
        {
            return Write("E", tag, msg + "\n" + tr);
        }

        public static int Warn(string tag, string format, params object[] args)
        {
            return Write("W", tag, args.Length == 0 ? format : string.Format(format, args));
        }

        internal static int Write(string priority, string tag, string msg)
        {
            string line = $"{priority}/{tag}: {msg}";
            lock (_lock)
            {
                Console.Error.WriteLine(line);
            }

            return line.Length + 1;
        }
    }

    /// <summary>The stand-in device's display: 1080 x 1920 at 420 dpi.</summary>
    public sealed class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A new instance here starts with the fixed display values below, while Android's
        /// constructor leaves every field at zero.
        /// </summary>
        public float Density { get; set; } = 2.625f;

        public float ScaledDensity { get; set; } = 2.625f;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                default:
                    return value;
            }
        }
    }
}

namespace Android.Util
{
    /// <summary>Attributes a view is inflated with (the stand-in inflates nothing).</summary>
    public interface IAttributeSet
    {
    }
}
