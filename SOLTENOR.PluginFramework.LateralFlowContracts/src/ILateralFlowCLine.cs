/*
 * C-line reading: a score, a peak position with lower and upper bounds, and the index and value of
 * the left and right maxima.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface ILateralFlowCLine
    {

        double CScore { get; set; }
        int CPeakPosition { get; set; }
        int CPeakLowerBound { get; set; }
        int CPeakUpperBound { get; set; }
        int LeftMaximaIndex { get; set; }
        float LeftMaximaValue { get; set; }
        int RightMaximaIndex { get; set; }
        float RightMaximaValue { get; set; }
    }
}
