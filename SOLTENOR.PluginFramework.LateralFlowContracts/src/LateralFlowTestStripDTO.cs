/*
 * Serialized strip: a list of test lines, a single control-line record, the profile and baseline
 * arrays, and the strip image as Base64 text.
 */
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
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
