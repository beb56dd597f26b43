using System;
using Android.Graphics;
using JalmeTix.Imaging.ImageBasics;

namespace JalmeTix.Imaging.Android
{
    /// <summary>
    /// An Android frame: the luminance (Y) of its ROI, row by row, and, when built from a bitmap, that colour bitmap.
    /// A camera frame comes as NV21 bytes (w x h Y plane, then interleaved V/U at half resolution).
    /// </summary>
    public class EvrimexImage : EvrimexImageBase
    {
        private readonly byte[] _nv21;
        private readonly ROI _roi;
        private readonly int _frameWidth;
        private readonly int _frameHeight;

        public EvrimexImage(byte[] nv21, ROI roi, int w, int h)
        {
            _nv21 = nv21;
            _roi = roi;
            _frameWidth = w;
            _frameHeight = h;
            LuminanceArray = new byte[roi.W * roi.H];
            for (int y = 0; y < roi.H; y++)
            {
                Array.Copy(nv21, (roi.Y + y) * w + roi.X, LuminanceArray, y * roi.W, roi.W);
            }
        }

        public EvrimexImage(Bitmap bitmap, ROI roi, int w, int h)
        {
            Bitmap = bitmap;
            _roi = roi;
            _frameWidth = w;
            _frameHeight = h;
            LuminanceArray = new byte[roi.W * roi.H];
            int[] argb = RoiPixels(bitmap);
            for (int i = 0; i < argb.Length; i++)
            {
                int p = argb[i];
                LuminanceArray[i] = (byte)Math.Round(0.299 * ((p >> 16) & 0xff) + 0.587 * ((p >> 8) & 0xff) + 0.114 * (p & 0xff));
            }
        }

        public int Width => _roi.W;

        public int Height => _roi.H;

        public byte[] LuminanceArray { get; private set; }

        /// <summary>The colour bitmap the image was built from; null for a camera frame.</summary>
        public Bitmap Bitmap { get; private set; }

        /// <summary>The ROI in colour (a camera frame's NV21 turned into RGB).</summary>
        public Bitmap ToBitmap()
        {
            if (Bitmap != null)
            {
                return Bitmap.CreateBitmap(RoiPixels(Bitmap), Width, Height, Bitmap.Config.Argb8888);
            }

            var argb = new int[Width * Height];
            int uvStart = _frameWidth * _frameHeight;
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    int fx = _roi.X + x;
                    int fy = _roi.Y + y;
                    int uv = uvStart + (fy / 2) * _frameWidth + (fx & ~1);
                    double yy = _nv21[fy * _frameWidth + fx];
                    double v = _nv21[uv] - 128;
                    double u = _nv21[uv + 1] - 128;
                    argb[y * Width + x] = unchecked((int)0xff000000) | Clamp(yy + 1.402 * v) << 16
                        | Clamp(yy - 0.344136 * u - 0.714136 * v) << 8 | Clamp(yy + 1.772 * u);
                }
            }

            return Bitmap.CreateBitmap(argb, Width, Height, Bitmap.Config.Argb8888);
        }

        /// <summary>The ROI's pixels of a bitmap, which is scaled (nearest) to the w x h frame when its size differs.</summary>
        private int[] RoiPixels(Bitmap bitmap)
        {
            var all = new int[bitmap.Width * bitmap.Height];
            bitmap.GetPixels(all, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
            var argb = new int[Width * Height];
            for (int y = 0; y < Height; y++)
            {
                int by = Math.Min(bitmap.Height - 1, (_roi.Y + y) * bitmap.Height / _frameHeight);
                for (int x = 0; x < Width; x++)
                {
                    int bx = Math.Min(bitmap.Width - 1, (_roi.X + x) * bitmap.Width / _frameWidth);
                    argb[y * Width + x] = all[by * bitmap.Width + bx];
                }
            }

            return argb;
        }

        private static int Clamp(double v)
        {
            return (int)Math.Min(255, Math.Max(0, Math.Round(v)));
        }
    }
}
