/*
 * Holds one strip's line settings, classification names, colours, and the invalid classification
 * with its threshold and colour.
 */
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class StripInterpretationInfo
    {
        public List<LineInterpretationInfo> Lines { get; set; }
        public string[] Classifications { get; set; }
        public string[] Colours { get; set; }
        public string InvalidClassification { get; set; }
        public float InvalidThreshold { get; set; }
        public string InvalidColour { get; set; }
    }

}
