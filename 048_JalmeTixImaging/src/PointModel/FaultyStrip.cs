namespace JalmeTix.Imaging.PointModel
{
    /// <summary>
    /// State of one strip in the current frame, shown by the detector overlay.
    /// </summary>
    public enum FaultyStrip
    {
        None = 0,
        Faulty = 1,
        Unknown = 2,
        StripCheck = 3,
        AbortTest = 4,
        StripDone = 5
    }
}
