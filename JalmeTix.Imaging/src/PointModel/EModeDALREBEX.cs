namespace JalmeTix.Imaging.PointModel
{
    /// <summary>
    /// How PointModelFitterBase decides a fit.
    /// </summary>
    public enum EModeDALREBEX
    {
        // Fit, then accept on the inlier count.
        EWarpedFitMode = 0,
        // Take the homography from a file instead of fitting.
        EWarpedLearnMode = 1,
        // EClassifierMode and ANALYSIS are one: fit, then gate on the MSE and on the forest
        // classifier's probability between the min and max conformance bounds.
        EClassifierMode = 2,
        ANALYSIS = EClassifierMode
    }
}
