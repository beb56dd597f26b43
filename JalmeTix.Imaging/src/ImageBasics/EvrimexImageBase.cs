namespace JalmeTix.Imaging.ImageBasics
{
    /// <summary>
    /// Platform-neutral handle on a camera frame. Each platform derives its own image class, and
    /// the fitters cast back to it (see PointModelFitterBase.SetAsPlatformImage).
    /// </summary>
    public abstract class EvrimexImageBase
    {
    }
}
