/*
 * Serialized test-line values, filled field by field by LateralFlowTestResultTLineDTOConverter:
 * score, T/C ratio, peak position and bounds, and the left and right maxima indices and values.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LateralFlowTLineDTO
    {
        public double TScore { get; set; }
        public double TCRatio { get; set; }
        public int TPeakPostion { get; set; }
        public int TPeakLowerBound { get; set; }
        public int TPeakUpperBound { get; set; }
        public int LeftMaximaIndex { get; set; }
        public float LeftMaximaValue { get; set; }
        public int RightMaximaIndex { get; set; }
        public float RightMaximaValue { get; set; }
    }
}
