using System;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{ /// <summary>
  /// Provides an agent which interfaces with an instantaited image capturing process
  /// </summary>
    public interface IImageCaptureAgent<T> where T : class
    {
        /// <summary>
        /// The captured image is passed to the callback rather than returned.
        /// </summary>
        void CaptureImage(Action<ImageCaptureData<T>> callback);
        void Finished();
    }
}
