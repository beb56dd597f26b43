namespace JalmeTix.Imaging.Analysis
{
    /// <summary>
    /// Outcome of a profile model fit.
    /// </summary>
    public enum EResultProfileFit
    {
        ENoFit = 0,
        // EFit and Ok are one: the fit error is within the limit.
        EFit = 1,
        Ok = EFit
    }
}
