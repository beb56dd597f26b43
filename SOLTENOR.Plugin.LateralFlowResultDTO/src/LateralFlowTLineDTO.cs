/*
 * Plain data holder for one T line: its score, its TC ratio, peak position with lower and upper
 * bounds, and the index and value of the maxima on either side.
 */
namespace SOLTENOR.Plugin.LateralFlowResultDTO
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
