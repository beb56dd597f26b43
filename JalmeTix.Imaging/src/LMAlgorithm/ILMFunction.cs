namespace JalmeTix.Imaging.LMAlgorithm
{
    /// <summary>
    /// A curve y = f(x; a) that LMA can fit.
    /// </summary>
    public interface ILMFunction
    {
        double GetY(double x, double[] a);

        double GetPartialDerivative(double x, double[] a, int parameterIndex);
    }
}
