/*
 * Turns a w x h luminance image into a 0/1 edge map plus Sobel gradients. Canny runs four stages
 * in order: a separable 5-tap smoothing, Sobel gradients with an L1 magnitude per pixel,
 * non-maximum suppression that tags each pixel strong (2) or weak (1), and a flood fill that keeps
 * the weak pixels linked to a strong one. The luminance, edges, gradX and gradY arrays must each
 * hold at least w * h entries, in row-major order. Working arrays are allocated on each call, so
 * calls share no state beyond w and h.
 */
using System;
using Android.Renderscripts;

namespace JalmeTix.Imaging.Android
{
    /// <summary>
    /// The image op of a w x h frame: Canny edges (5 x 5 Gaussian smoothing, Sobel gradients, non-maximum
    /// suppression, hysteresis between the low and high thresholds). Its RenderScript kernels do not ship; the
    /// work is done in managed code.
    /// </summary>
    public class RsImageOp
    {
        /// <summary>
        /// Binomial weights that sum to 16, so dividing by 16 keeps a flat area unchanged: a
        /// constant 100 row gives (1+4+6+4+1) * 100 / 16 = 100.
        /// </summary>
        private static readonly int[] Gauss = { 1, 4, 6, 4, 1 };

        private readonly RenderScript _rs;
        private readonly int _w;
        private readonly int _h;

        public RsImageOp(RenderScript rs, int w, int h)
        {
            _rs = rs;
            _w = w;
            _h = h;
        }

        /// <summary>Sets edges to 1 on edge pixels and 0 elsewhere; gradX and gradY get the Sobel gradients of the smoothed image.</summary>
        public void Canny(byte[] luminance, int threshL, int threshH, int[] edges, float[] gradX, float[] gradY)
        {
            // Gradients come from the smoothed image, so single-pixel noise is damped before
            // differencing.
            float[] smooth = Smooth(luminance);
            var magnitude = new float[_w * _h];
            for (int y = 0; y < _h; y++)
            {
                for (int x = 0; x < _w; x++)
                {
                    // Right column minus left column, with the centre row weighted 2. For a
                    // vertical step from 0 to 16, gx = 16 + 32 + 16 = 64 and gy = 0. At clamps the
                    // coordinates, so border pixels reuse the edge values.
                    float gx = At(smooth, x + 1, y - 1) + 2 * At(smooth, x + 1, y) + At(smooth, x + 1, y + 1)
                        - At(smooth, x - 1, y - 1) - 2 * At(smooth, x - 1, y) - At(smooth, x - 1, y + 1);
                    float gy = At(smooth, x - 1, y + 1) + 2 * At(smooth, x, y + 1) + At(smooth, x + 1, y + 1)
                        - At(smooth, x - 1, y - 1) - 2 * At(smooth, x, y - 1) - At(smooth, x + 1, y - 1);
                    gradX[y * _w + x] = gx;
                    gradY[y * _w + x] = gy;
                    // L1 magnitude |gx| + |gy|, so both thresholds are compared against this sum
                    // rather than the Euclidean length.
                    magnitude[y * _w + x] = Math.Abs(gx) + Math.Abs(gy);
                }
            }

            // Non-maximum suppression along the gradient direction, quantised to 0, 45, 90 and 135 degrees.
            var strength = new byte[_w * _h];
            // Skips the one-pixel border so the neighbour indices below stay in bounds; border
            // pixels never get a strength and so never become edges.
            for (int y = 1; y < _h - 1; y++)
            {
                for (int x = 1; x < _w - 1; x++)
                {
                    int i = y * _w + x;
                    float m = magnitude[i];
                    if (m <= threshL)
                    {
                        continue;
                    }

                    double angle = Math.Atan2(gradY[i], gradX[i]) * 180 / Math.PI;
                    // Folded into 0..180 degrees, because a direction and its opposite compare the
                    // same pair of neighbours.
                    angle = angle < 0 ? angle + 180 : angle;
                    int dx, dy;
                    // Example: gx = 0 and gy = 64 give 90 degrees, so dx = 0 and dy = 1, and the
                    // pixel is compared with the ones directly above and below it.
                    if (angle < 22.5 || angle >= 157.5)
                    {
                        dx = 1; dy = 0;
                    }
                    else if (angle < 67.5)
                    {
                        dx = 1; dy = 1;
                    }
                    else if (angle < 112.5)
                    {
                        dx = 0; dy = 1;
                    }
                    else
                    {
                        dx = -1; dy = 1;
                    }

                    // Strict on one side and non-strict on the other, so two equal neighbouring
                    // magnitudes along the gradient do not both survive.
                    if (m > magnitude[i + dy * _w + dx] && m >= magnitude[i - dy * _w - dx])
                    {
                        // Magnitude above threshH makes a strong seed (2); between the two
                        // thresholds makes a weak candidate (1).
                        strength[i] = (byte)(m > threshH ? 2 : 1);
                    }
                }
            }

            // Hysteresis: strong pixels and the weak pixels connected to them.
            Array.Clear(edges, 0, edges.Length);
            // An explicit stack rather than recursion, so a long edge chain cannot overflow the
            // call stack.
            var stack = new System.Collections.Generic.Stack<int>();
            for (int i = 0; i < strength.Length; i++)
            {
                // The edges[i] == 0 test skips strong pixels already reached from an earlier seed,
                // so each pixel is pushed at most once.
                if (strength[i] == 2 && edges[i] == 0)
                {
                    edges[i] = 1;
                    stack.Push(i);
                    while (stack.Count > 0)
                    {
                        int p = stack.Pop();
                        int px = p % _w;
                        int py = p / _w;
                        // Visits the 8-connected neighbourhood, clamped to the frame. It also
                        // visits p itself, which is already marked and so is skipped.
                        for (int ny = Math.Max(0, py - 1); ny <= Math.Min(_h - 1, py + 1); ny++)
                        {
                            for (int nx = Math.Max(0, px - 1); nx <= Math.Min(_w - 1, px + 1); nx++)
                            {
                                int q = ny * _w + nx;
                                // Accepts both weak and strong pixels; a weak pixel with no
                                // connected strong pixel stays 0.
                                if (strength[q] != 0 && edges[q] == 0)
                                {
                                    edges[q] = 1;
                                    stack.Push(q);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the 5x5 kernel as a horizontal pass into rows, then a vertical pass. That takes
        /// 10 multiplies per pixel instead of 25, with a total weight of 16 * 16 = 256.
        /// </summary>
        private float[] Smooth(byte[] image)
        {
            var rows = new float[_w * _h];
            for (int y = 0; y < _h; y++)
            {
                for (int x = 0; x < _w; x++)
                {
                    float sum = 0;
                    for (int k = -2; k <= 2; k++)
                    {
                        // The column is clamped, so the left and right borders repeat the edge
                        // pixel.
                        sum += Gauss[k + 2] * image[y * _w + Math.Min(_w - 1, Math.Max(0, x + k))];
                    }

                    rows[y * _w + x] = sum / 16f;
                }
            }

            var smooth = new float[_w * _h];
            for (int y = 0; y < _h; y++)
            {
                for (int x = 0; x < _w; x++)
                {
                    float sum = 0;
                    for (int k = -2; k <= 2; k++)
                    {
                        // The row is clamped in the same way for the top and bottom borders.
                        sum += Gauss[k + 2] * rows[Math.Min(_h - 1, Math.Max(0, y + k)) * _w + x];
                    }

                    smooth[y * _w + x] = sum / 16f;
                }
            }

            return smooth;
        }

        /// <summary>
        /// Clamp-to-edge read: x = -1 reads column 0, and y = h reads row h - 1.
        /// </summary>
        private float At(float[] image, int x, int y)
        {
            return image[Math.Min(_h - 1, Math.Max(0, y)) * _w + Math.Min(_w - 1, Math.Max(0, x))];
        }
    }
}
