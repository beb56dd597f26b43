// Stand-in for Mono.Android's Bitmap and BitmapFactory, as SOLTENOR.PluginFramework.Base.Droid uses them: an ARGB pixel buffer that is scaled and
// rotated for real. Decoding and encoding image files are in Imaging/Bitmaps.cs.
using System;
using System.IO;

namespace Android.Graphics
{
    public partial class Bitmap : Java.Lang.Object
    {
        private int[] _pixels;

        internal Bitmap(int width, int height, int[] pixels)
        {
            Width = width;
            Height = height;
            _pixels = pixels;
        }

        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1
        }

        public int Width { get; }

        public int Height { get; }

        private int[] Pixels => _pixels ?? throw new InvalidOperationException("Can't use a recycled bitmap");

        /// <summary>Nearest-neighbour scaling (the filter flag asks for smoothing, which the stand-in leaves out).</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            int[] from = src.Pixels;
            var pixels = new int[dstWidth * dstHeight];
            for (int y = 0; y < dstHeight; y++)
            {
                int sy = y * src.Height / dstHeight;
                for (int x = 0; x < dstWidth; x++)
                {
                    pixels[y * dstWidth + x] = from[sy * src.Width + x * src.Width / dstWidth];
                }
            }

            return new Bitmap(dstWidth, dstHeight, pixels);
        }

        /// <summary>The region (x, y, width, height) of the source, turned by the matrix's rotation (a multiple of 90°).</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            int turns = (((int)Math.Round((m?.Degrees ?? 0) / 90f)) % 4 + 4) % 4;
            int outWidth = turns % 2 == 0 ? width : height;
            int outHeight = turns % 2 == 0 ? height : width;
            int[] from = source.Pixels;
            var pixels = new int[outWidth * outHeight];
            for (int sy = 0; sy < height; sy++)
            {
                for (int sx = 0; sx < width; sx++)
                {
                    int dx = sx;
                    int dy = sy;
                    switch (turns)
                    {
                        case 1:
                            dx = height - 1 - sy;
                            dy = sx;
                            break;
                        case 2:
                            dx = width - 1 - sx;
                            dy = height - 1 - sy;
                            break;
                        case 3:
                            dx = sy;
                            dy = width - 1 - sx;
                            break;
                    }

                    pixels[dy * outWidth + dx] = from[(y + sy) * source.Width + x + sx];
                }
            }

            return new Bitmap(outWidth, outHeight, pixels);
        }

        public void Recycle()
        {
            _pixels = null;
        }
    }

    public static partial class BitmapFactory
    {
    }
}
