namespace JalmeTix.Imaging.PointModel
{
    /// <summary>
    /// Outcome of a point model fit on a frame, and of the frame's strip analysis.
    /// </summary>
    public enum EResultDALREBEX
    {
        Unknown = 0,
        // EFit, Success, Fitted, Tracked, Passed and GREEN are one: the fit (or the frame's
        // analysis) is accepted; the overlay draws it green and the story records it as GREEN.
        EFit = 1,
        Success = EFit,
        Fitted = EFit,
        Tracked = EFit,
        Passed = EFit,
        GREEN = EFit,
        // ENoFit and Failed are one: the fit (or the frame's analysis) is rejected.
        ENoFit = 2,
        Failed = ENoFit,
        EMarginalFit = 3,
        // ExhaustedMaxReInits and YELLOW are one: drawn yellow, recorded as YELLOW.
        ExhaustedMaxReInits = 4,
        YELLOW = ExhaustedMaxReInits
    }
}
