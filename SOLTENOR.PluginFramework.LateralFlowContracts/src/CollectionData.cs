/*
 * Holds one numbered captured image and its homography, both as strings.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class CollectionData
    {
        public int ImageNumber { get; set; }
        public string Image { get; set; }
        public string Homography { get; set; }

        public CollectionData()
        {
        }
    }
}
