using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Provides image capture behaviour
    /// </summary>
    public interface IImageCapture<T> where T : class
    {
        /// <summary>
        /// Notifies the agent that the camera is ready
        /// </summary>
        void CameraReady(object sender);

        /// <summary>
        /// Captures an image from the task
        /// </summary>
        Task<ImageCaptureData<T>> GetCapturedImage(IResultHandler resHandler);

        /// <summary>
        /// Returns an object representing the native view model instance
        /// </summary>
        object GetViewModel();

        /// <summary>
        /// Not Applicable - Deprecated
        /// </summary>
        bool IsFocusing { get; set; }

        /// <summary>
        /// Notifies the task image captureing has finished
        /// </summary>
        void Finished();

        /// <summary>
        /// Notifies the task that the image capture has been aborted
        /// </summary>
        void Abort();
    }
}
