/*
 * Holds one line's classification mode and its threshold array, which LoadConfig fills from the
 * platform-specific or default thresholds.
 */
using System;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LineInterpretationInfo
    {
        public LineInterpretationInfo()
        {
            
        }

        public String ClassificationMode { get; set; }

        public float[] Thresholds { get; set; }
    }
}
