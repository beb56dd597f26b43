/*
 * Converts 8-bit sRGB pixels to CIE L*a*b*, one pixel at a time with no shared state. Each channel
 * is decoded to linear light, mixed into XYZ and normalised by the D65 white. It then passes
 * through the Lab response curve. White (255,255,255) gives linear 1,1,1, normalised XYZ of about
 * 1, and so L of about 100 with a and b near 0.
 */
using System;

namespace JalmeTix.Imaging.Colour
{
    public static class ColourConversions
    {
        /// <summary>
        /// Converts an sRGB image [row, column, R/G/B] to CIE L*a*b* (D65 white) of the same
        /// shape: L in 0..100, a and b about -128..127.
        /// </summary>
        public static float[,,] RGB2LAB(byte[,,] rgb)
        {
            int rows = rgb.GetLength(0);
            int cols = rgb.GetLength(1);
            float[,,] lab = new float[rows, cols, 3];

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    double red = ToLinear(rgb[r, c, 0]);
                    double green = ToLinear(rgb[r, c, 1]);
                    double blue = ToLinear(rgb[r, c, 2]);

                    // Linear sRGB to XYZ, normalised by the D65 white point.
                    double x = (0.4124564 * red + 0.3575761 * green + 0.1804375 * blue) / 0.95047;
                    double y = 0.2126729 * red + 0.7151522 * green + 0.0721750 * blue;
                    double z = (0.0193339 * red + 0.1191920 * green + 0.9503041 * blue) / 1.08883;

                    double fx = LabF(x);
                    double fy = LabF(y);
                    double fz = LabF(z);

                    lab[r, c, 0] = (float)(116.0 * fy - 16.0);
                    lab[r, c, 1] = (float)(500.0 * (fx - fy));
                    lab[r, c, 2] = (float)(200.0 * (fy - fz));
                }
            }
            return lab;
        }

        private static double ToLinear(byte value)
        {
            double v = value / 255.0;
            // Below 0.04045 the sRGB curve is linear; above it, it is a 2.4 power, and both pieces
            // give about 0.00313 at the join.
            return v <= 0.04045 ? v / 12.92 : Math.Pow((v + 0.055) / 1.055, 2.4);
        }

        private static double LabF(double t)
        {
            const double delta = 6.0 / 29.0;
            // Above (6/29)^3 (about 0.008856) it takes a cube root; below, a line that meets it.
            // Since t = 0 gives 4/29, black yields L = 116 * 4/29 - 16 = 0.
            return t > delta * delta * delta ? Math.Pow(t, 1.0 / 3.0) : t / (3.0 * delta * delta) + 4.0 / 29.0;
        }
    }
}
