// Stand-in for Mono.Android's Android.Graphics as the renderers use it: colours, paints, shapes, typefaces and a
// canvas (the stand-in's screen is the text screen, so the renderers' canvas draws no pixels).
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public partial struct Color
    {
        private readonly int _argb;

        public Color(int r, int g, int b, int a)
        {
            _argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public static Color Black => new Color(0, 0, 0, 255);

        public static Color LightGray => new Color(211, 211, 211, 255);

        public static Color Transparent => new Color(0, 0, 0, 0);

        public static implicit operator int(Color color)
        {
            return color._argb;
        }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode
        {
            Clamp = 0,
            Repeat = 1,
            Mirror = 2
        }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile)
        {
            Colors = new[] { color0, color1 };
            Tile = tile;
        }

        internal Color[] Colors { get; }

        internal TileMode Tile { get; }
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            SrcAtop = 9,
            SrcIn = 5
        }
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style
        {
            Fill = 0,
            Stroke = 1
        }

        public Color Color { get; set; } = Color.Black;

        public bool AntiAlias { get; set; }

        public bool Dither { get; set; }

        public float StrokeWidth { get; set; }

        /// <summary>
        /// Alpha is kept apart from Color, unlike Android's Paint, where setting the alpha changes
        /// the colour's alpha and setting the colour changes the alpha.
        /// </summary>
        public int Alpha { get; set; } = 255;

        internal Style PaintStyle { get; private set; }

        internal Shader Shader { get; private set; }

        public void SetStyle(Style style)
        {
            PaintStyle = style;
        }

        public Shader SetShader(Shader shader)
        {
            Shader = shader;
            return shader;
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public void Inset(int dx, int dy)
        {
            Left += dx;
            Top += dy;
            Right -= dx;
            Bottom -= dy;
        }

        public int Width()
        {
            return Right - Left;
        }

        public float ExactCenterX()
        {
            return (Left + Right) * 0.5f;
        }

        public float ExactCenterY()
        {
            return (Top + Bottom) * 0.5f;
        }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction
        {
            Cw = 0,
            Ccw = 1
        }

        internal RectF RoundRect { get; private set; }

        internal float RadiusX { get; private set; }

        internal float RadiusY { get; private set; }

        internal bool Closed { get; private set; }

        public void Reset()
        {
            RoundRect = null;
            Closed = false;
        }

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
            RoundRect = rect;
            RadiusX = rx;
            RadiusY = ry;
        }

        public void Close()
        {
            Closed = true;
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal float Degrees { get; private set; }

        public bool PostRotate(float degrees)
        {
            // Only the angle is kept, as a running sum modulo 360; Android post-concatenates a
            // full rotation into the matrix.
            Degrees = (Degrees + degrees) % 360f;
            return true;
        }
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string path)
        {
            Path = path;
        }

        internal string Path { get; }

        /// <summary>A typeface from a font of the app's assets; throws when the font is not there.</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            // A missing font throws the asset manager's FileNotFoundException; Android throws a
            // RuntimeException.
            using (Stream font = mgr.Open(path))
            {
                return new Typeface(path);
            }
        }
    }

    /// <summary>The renderers' canvas: it keeps its save depth and clip; it draws no pixels.</summary>
    public partial class Canvas : Java.Lang.Object
    {
        private int _saveCount = 1;

        internal Path Clip { get; private set; }

        public int Save()
        {
            return _saveCount++;
        }

        public void Restore()
        {
            // Restoring more often than Save was called is silently ignored; Android treats it as
            // an error.
            if (_saveCount > 1)
            {
                _saveCount--;
            }
        }

        public bool ClipPath(Path path)
        {
            // The new path replaces the clip instead of intersecting it, and Restore doesn't bring
            // the old clip back.
            Clip = path;
            return path.RoundRect != null;
        }

        public void DrawPaint(Paint paint)
        {
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
        }
    }
}
