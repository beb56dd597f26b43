namespace JalmeTix.Imaging.Analysis
{
    /// <summary>
    /// How the model fitter interpolates between the model profiles; passed to native code as int.
    /// </summary>
    public enum EModeMFA
    {
        // EPiecewise and MODE_CONST are one: piecewise-constant interpolation.
        EPiecewise = 0,
        MODE_CONST = EPiecewise,
        // ELinear and MODE_LINEAR are one: linear interpolation, using the per-sample linear fit.
        ELinear = 1,
        MODE_LINEAR = ELinear
    }
}
