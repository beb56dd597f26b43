// Stand-in for Emgu CV's FastDetector as JalmeTix.Imaging.Android uses it: FAST 9-16 corners (a pixel whose circle of 16 at radius 3
// holds 9 contiguous pixels all brighter or all darker than it by the threshold), scored and optionally reduced to
// 3 x 3 local maxima, on a grey byte image. Done in managed code.
using System;
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV.Structure;

namespace Emgu.CV.Features2D
{
    /// <summary>
    /// Scores each pixel at least three from the border, then reports those with a positive score,
    /// keeping only 3 x 3 maxima when suppression is on; unlike Emgu CV, which builds all three
    /// detector types and keeps only points inside a mask, this stub throws for any type but 9-16
    /// and ignores the mask.
    /// </summary>
    public class FastDetector
    {
        private static readonly int[] CircleX = { 0, 1, 2, 3, 3, 3, 2, 1, 0, -1, -2, -3, -3, -3, -2, -1 };
        private static readonly int[] CircleY = { -3, -3, -2, -1, 0, 1, 2, 3, 3, 3, 2, 1, 0, -1, -2, -3 };

        private readonly int _threshold;
        private readonly bool _nonmaxSupression;
        private readonly int _run;

        public enum DetectorType
        {
            Type5_8 = 0,
            Type7_12 = 1,
            Type9_16 = 2
        }

        public FastDetector(int threshold = 10, bool nonmaxSupression = true, DetectorType type = DetectorType.Type9_16)
        {
            if (type != DetectorType.Type9_16)
            {
                throw new NotSupportedException("The stand-in detects FAST 9-16 corners only");
            }

            _threshold = threshold;
            _nonmaxSupression = nonmaxSupression;
            _run = 9;
        }

        public MKeyPoint[] Detect(IInputArray image, IInputArray mask = null)
        {
            var grey = (Image<Gray, byte>)image;
            int w = grey.Width;
            int h = grey.Height;
            byte[] pixels = grey.Bytes;
            var scores = new float[w * h];
            for (int y = 3; y < h - 3; y++)
            {
                for (int x = 3; x < w - 3; x++)
                {
                    scores[y * w + x] = Score(pixels, w, x, y);
                }
            }

            var keyPoints = new List<MKeyPoint>();
            for (int y = 3; y < h - 3; y++)
            {
                for (int x = 3; x < w - 3; x++)
                {
                    float s = scores[y * w + x];
                    if (s > 0 && (!_nonmaxSupression || IsLocalMax(scores, w, x, y, s)))
                    {
                        keyPoints.Add(new MKeyPoint { Point = new PointF(x, y), Response = s });
                    }
                }
            }

            return keyPoints.ToArray();
        }

        /// <summary>0 when the pixel is no corner; else the sum of the differences beyond the threshold along the circle.</summary>
        private float Score(byte[] p, int w, int x, int y)
        {
            int centre = p[y * w + x];
            var sign = new int[16];
            float brighter = 0;
            float darker = 0;
            for (int i = 0; i < 16; i++)
            {
                int d = p[(y + CircleY[i]) * w + x + CircleX[i]] - centre;
                if (d > _threshold)
                {
                    sign[i] = 1;
                    brighter += d - _threshold;
                }
                else if (d < -_threshold)
                {
                    sign[i] = -1;
                    darker += -d - _threshold;
                }
            }

            bool isCorner = false;
            for (int start = 0; start < 16 && !isCorner; start++)
            {
                if (sign[start] == 0)
                {
                    continue;
                }

                int n = 1;
                while (n < _run && sign[(start + n) % 16] == sign[start])
                {
                    n++;
                }

                isCorner = n >= _run;
            }

            // The score is the larger summed excess over the threshold, whereas OpenCV's FAST
            // scores a corner by the highest threshold at which it still passes.
            return isCorner ? Math.Max(brighter, darker) : 0;
        }

        private static bool IsLocalMax(float[] scores, int w, int x, int y, float s)
        {
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    float other = scores[(y + dy) * w + x + dx];
                    // Ties go to the first pixel in row order.
                    if (other > s || (other == s && (dy < 0 || (dy == 0 && dx < 0))))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
