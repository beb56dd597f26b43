/*
 * Plain data holder for one C line: its score, peak position with lower and upper bounds, and the
 * index and value of the maxima on its left and right.
 */
namespace SOLTENOR.Plugin.LateralFlowResultDTO
{
    public class LateralFlowCLineDTO
    {
        public double CScore { get; set; }
        public int CPeakPosition { get; set; }
        public int CPeakLowerBound { get; set; }
        public int CPeakUpperBound { get; set; }
        public int LeftMaximaIndex { get; set; }
        public float LeftMaximaValue { get; set; }
        public int RightMaximaIndex { get; set; }
        public float RightMaximaValue { get; set; }
    }
}
