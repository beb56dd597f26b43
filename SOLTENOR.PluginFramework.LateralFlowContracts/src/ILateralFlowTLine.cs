/*
 * T-line counterpart of ILateralFlowCLine, adding a TCRatio beside the score, peak position, peak
 * bounds, and left and right maxima indexes and values.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface ILateralFlowTLine
    {

        double TScore { get; set; }
        double TCRatio { get; set; }
        int TPeakPosition { get; set; }
        int TPeakLowerBound { get; set; }
        int TPeakUpperBound { get; set; }
        int LeftMaximaIndex { get; set; }
        float LeftMaximaValue { get; set; }
        int RightMaximaIndex { get; set; }
        float RightMaximaValue { get; set; }
    }
}
