/*
 * DTO form of one test strip: its converted T lines and C line, plus the raw profile and baseline
 * arrays and the strip image text.
 */
using System.Collections.Generic;

using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowResultDTO
{
    public class LateralFlowTestStripDTO
    {
        public List<LateralFlowTLineDTO> TLines { get; set; }
        public LateralFlowCLineDTO CLines { get; set; }
        public float[] Profile { get; set; }
        public float[] Baseline { get; set; }
        public string StripImageBase64 { get; set; }
    }
}
