/*
 * Holds one T line's measurements: the score and its error, TCRatio and its error, the peak
 * position with its lower and upper bounds, and the left and right maxima indices and values.
 * Unlike the C line, it carries error terms.
 */
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LateralFlowTLine : ILateralFlowTLine
    {

        public double TScore { get; set; }
        public double TScoreError { get; set; }
        public double TCRatio { get; set; }
        public double TCRatioError { get; set; }
        public int TPeakPosition { get; set; }

        // Bounds
        public int TPeakLowerBound { get; set; }
        public int TPeakUpperBound { get; set; }
        public int LeftMaximaIndex { get; set; }
        public float LeftMaximaValue { get; set; }
        public int RightMaximaIndex { get; set; }
        public float RightMaximaValue { get; set; }
    }
}
