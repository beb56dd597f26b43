using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Provides a detector interface which processes a captured image to produce a modified image.
    /// </summary>
    /// <typeparam name="T"> Represents the type of the image processed during detection.</typeparam>
    public interface IDetector<T> where T : class
    {
        /// <summary>
        /// Retrieve a processed version of the captured image, such as a downsampled version of the image.
        /// </summary>
        /// <returns>The processed image.</returns>
        Task<DetectedImageData<T>> GetDetectedImage(IResultHandler resHandler, ILateralFlowAnalysisAgent analAgent);

        /// <summary>
        /// Finishes processing of the prepared image.
        /// </summary>
        void Finished();
    
        /// <summary>
        /// Stops the current processing activity.
        /// </summary>
        void Abort();

        /// <summary>
        /// Provides an indication of the desired input size required by the detector.
        /// </summary>
        int DesiredInputSize { get; }


        /// <summary>
        /// A reference to allow the image capture activity to give relevant feedback from the LFIA analysis processing
        /// </summary>
        void RegisterOverlayView(object nativeView);

        /// <summary>
        /// an abstract instruction for the programming consumer to remove the overlay
        /// </summary>
        void DisposeOverlayView();
    }
}
