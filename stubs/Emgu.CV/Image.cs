// Stand-in for Emgu CV's Image<TColor, TDepth> as JalmeTix.Imaging.Android uses it: a rows x cols x channels array (Data), the luminance
// bytes (Bytes), building from an Android bitmap, resizing, colour conversion and saving to a PNG/JPEG file.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public class Image<TColor, TDepth> : IInputArray, IOutputArray
        where TColor : struct, IColor
        where TDepth : struct
    {
        public Image(int width, int height)
        {
            Data = new TDepth[height, width, new TColor().Dimension];
        }

        /// <summary>The bitmap's pixels in this image's colour (grey is 0.299 R + 0.587 G + 0.114 B).</summary>
        public Image(Android.Graphics.Bitmap bitmap)
            : this(bitmap.Width, bitmap.Height)
        {
            var argb = new int[bitmap.Width * bitmap.Height];
            bitmap.GetPixels(argb, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    int p = argb[y * bitmap.Width + x];
                    SetRgb(y, x, (p >> 16) & 0xff, (p >> 8) & 0xff, p & 0xff);
                }
            }
        }

        public TDepth[,,] Data { get; private set; }

        public int Width => Data.GetLength(1);

        public int Height => Data.GetLength(0);

        public Size Size => new Size(Width, Height);

        public int NumberOfChannels => Data.GetLength(2);

        /// <summary>The pixel values row by row (one byte each, for byte images).</summary>
        public byte[] Bytes
        {
            get
            {
                var bytes = new byte[Data.Length];
                int i = 0;
                foreach (TDepth v in Data)
                {
                    // For float or double depths this stub gives one rounded byte per value,
                    // clamped to 0..255 (a float 300.7 becomes 255), whereas Emgu returns the raw
                    // bytes of the data, several per value.
                    bytes[i++] = ToByte(ToDouble(v));
                }

                return bytes;
            }
            set
            {
                int channels = NumberOfChannels;
                for (int i = 0; i < Data.Length && i < value.Length; i++)
                {
                    int pixel = i / channels;
                    Data[pixel / Width, pixel % Width, i % channels] = FromDouble(value[i]);
                }
            }
        }

        public Image<TColor, TDepth> Resize(int width, int height, Inter interpolationType)
        {
            var result = new Image<TColor, TDepth>(width, height);
            int channels = NumberOfChannels;
            double sx = (double)Width / width;
            double sy = (double)Height / height;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Pixel centres map onto pixel centres.
                    double fx = (x + 0.5) * sx - 0.5;
                    double fy = (y + 0.5) * sy - 0.5;
                    for (int c = 0; c < channels; c++)
                    {
                        result.Data[y, x, c] = FromDouble(Sample(fx, fy, c, interpolationType));
                    }
                }
            }

            return result;
        }

        public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>()
            where TOtherColor : struct, IColor
            where TOtherDepth : struct
        {
            var result = new Image<TOtherColor, TOtherDepth>(Width, Height);
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    GetRgb(y, x, out double r, out double g, out double b);
                    result.SetRgb(y, x, r, g, b);
                }
            }

            return result;
        }

        /// <summary>Writes the image as PNG, or JPEG when the name ends in .jpg or .jpeg.</summary>
        public void Save(string fileName)
        {
            var argb = new int[Width * Height];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    GetRgb(y, x, out double r, out double g, out double b);
                    argb[y * Width + x] = unchecked((int)0xff000000) | ToByte(r) << 16 | ToByte(g) << 8 | ToByte(b);
                }
            }

            string lower = fileName.ToLowerInvariant();
            // Any name not ending in .jpg or .jpeg gets PNG data here, so photo.bmp holds a PNG,
            // whereas Emgu picks the encoder from the extension and writes BMP, TIFF and other
            // formats as named.
            var format = lower.EndsWith(".jpg") || lower.EndsWith(".jpeg")
                ? Android.Graphics.Bitmap.CompressFormat.Jpeg
                : Android.Graphics.Bitmap.CompressFormat.Png;
            using (var stream = System.IO.File.Create(fileName))
            {
                Android.Graphics.Bitmap.CreateBitmap(argb, Width, Height, Android.Graphics.Bitmap.Config.Argb8888).Compress(format, 95, stream);
            }
        }

        private double Sample(double fx, double fy, int c, Inter inter)
        {
            if (inter == Inter.Nearest)
            {
                return Pixel((int)Math.Round(fx), (int)Math.Round(fy), c);
            }

            int x0 = (int)Math.Floor(fx);
            int y0 = (int)Math.Floor(fy);
            double dx = fx - x0;
            double dy = fy - y0;
            if (inter == Inter.Linear)
            {
                return (1 - dy) * ((1 - dx) * Pixel(x0, y0, c) + dx * Pixel(x0 + 1, y0, c))
                    + dy * ((1 - dx) * Pixel(x0, y0 + 1, c) + dx * Pixel(x0 + 1, y0 + 1, c));
            }

            // Bicubic convolution (a = -0.75) over the 4 x 4 neighbourhood.
            double sum = 0;
            for (int j = -1; j <= 2; j++)
            {
                double wy = Cubic(j - dy);
                for (int i = -1; i <= 2; i++)
                {
                    sum += wy * Cubic(i - dx) * Pixel(x0 + i, y0 + j, c);
                }
            }

            return sum;
        }

        private static double Cubic(double t)
        {
            const double a = -0.75;
            t = Math.Abs(t);
            if (t <= 1)
            {
                return ((a + 2) * t - (a + 3)) * t * t + 1;
            }

            return t < 2 ? ((a * t - 5 * a) * t + 8 * a) * t - 4 * a : 0;
        }

        private double Pixel(int x, int y, int c)
        {
            x = Math.Min(Math.Max(x, 0), Width - 1);
            y = Math.Min(Math.Max(y, 0), Height - 1);
            return ToDouble(Data[y, x, c]);
        }

        private void GetRgb(int y, int x, out double r, out double g, out double b)
        {
            if (NumberOfChannels == 1)
            {
                r = g = b = ToDouble(Data[y, x, 0]);
            }
            else if (typeof(TColor) == typeof(Bgr))
            {
                b = ToDouble(Data[y, x, 0]);
                g = ToDouble(Data[y, x, 1]);
                r = ToDouble(Data[y, x, 2]);
            }
            else
            {
                r = ToDouble(Data[y, x, 0]);
                g = ToDouble(Data[y, x, 1]);
                b = ToDouble(Data[y, x, 2]);
            }
        }

        internal void SetRgb(int y, int x, double r, double g, double b)
        {
            if (NumberOfChannels == 1)
            {
                Data[y, x, 0] = FromDouble(0.299 * r + 0.587 * g + 0.114 * b);
            }
            else if (typeof(TColor) == typeof(Bgr))
            {
                Data[y, x, 0] = FromDouble(b);
                Data[y, x, 1] = FromDouble(g);
                Data[y, x, 2] = FromDouble(r);
            }
            else
            {
                Data[y, x, 0] = FromDouble(r);
                Data[y, x, 1] = FromDouble(g);
                Data[y, x, 2] = FromDouble(b);
            }
        }

        private static double ToDouble(TDepth v)
        {
            return System.Convert.ToDouble(v);
        }

        /// <summary>Integer depths round and saturate, as Emgu does; float depths keep the value.</summary>
        private static TDepth FromDouble(double v)
        {
            if (typeof(TDepth) == typeof(byte))
            {
                return (TDepth)(object)ToByte(v);
            }

            // Depths other than byte go through Convert.ChangeType, which for integer types rounds
            // half to even but throws OverflowException out of range (a ushort from 70000),
            // whereas Emgu saturates such values.
            return (TDepth)System.Convert.ChangeType(v, typeof(TDepth));
        }

        private static byte ToByte(double v)
        {
            return (byte)Math.Min(255, Math.Max(0, Math.Round(v)));
        }
    }
}
