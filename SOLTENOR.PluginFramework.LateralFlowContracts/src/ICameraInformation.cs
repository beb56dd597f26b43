namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// This interface provides common information about camera settings required in LFIA testing
    /// NOTE: Implemented by plugin
    /// </summary>
    public interface ICameraInformation
    {
        //Plugins are to return the preview size, if multiple size scalings are available, the one that
        // is closest to 640w X 480h is the preview size to be used since that is what LFIA was trained for
        object OptimalResolution { get; }
        /// <summary>
        /// The width to height ratio of the chosen resolution, e.g. 640 / 480 gives about 1.33.
        /// </summary>
        double AspectRatio { get; }
    }
}
