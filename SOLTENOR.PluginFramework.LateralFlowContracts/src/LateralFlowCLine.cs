/*
 * Holds one strip's C-line measurements: the score, the peak position with its lower and upper
 * bounds, and the index and value of the maxima to the left and right.
 * LateralFlowTestResultCLineDTOConverter copies each of these into a DTO.
 */
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LateralFlowCLine : ILateralFlowCLine
    {
        public double CScore { get; set; }
        public int CPeakPosition { get; set; }

        // Bounds
        public int CPeakLowerBound { get; set; }
        public int CPeakUpperBound { get; set; }
        public int LeftMaximaIndex { get; set; }
        public float LeftMaximaValue { get; set; }
        public int RightMaximaIndex { get; set; }
        public float RightMaximaValue { get; set; }
    }
}
