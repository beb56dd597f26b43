/*
 * Computes sqrt(a² + b²) by dividing by the larger magnitude first, so no operand is ever squared
 * directly; a and b both zero gives 0.
 */
using System;


namespace JalmeTix.Imaging.Algebra
{
    internal class Maths
    {
        public static double Hypot(double a, double b)
        {
            double r;
            if (Math.Abs(a) > Math.Abs(b))
            {
                r = b / a;
                r = Math.Abs(a) * Math.Sqrt(1 + r * r);
            }
            else if (b != 0.0)
            {
                // Example: a = 3, b = 4 gives r = 0.75, then 4 * sqrt(1.5625) = 5.
                r = a / b;
                r = Math.Abs(b) * Math.Sqrt(1 + r * r);
            }
            else
            {
                r = 0.0;
            }
            return r;
        }
    }
}
