/*
 * Pairs a detected image of any reference type with its homography, which is kept untyped as
 * object.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class DetectedImageData<T> where T : class // Forcing ref type
    {
        public T Image { get; set; }
        public object Homography { get; set; }

        public DetectedImageData()
        {
        }
    }
}
