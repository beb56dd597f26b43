/*
 * Carries captured image data of any reference type together with its height and width.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class ImageCaptureData<T> where T : class // Forcing ref type
    {
        public T ImageData { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }

        public ImageCaptureData()
        {
        }
    }
}
