using System.Collections.Generic;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// One analysed strip: T lines, C line, profile and an optional strip image.
    /// </summary>
    public class LateralFlowTestStrip : ILateralFlowTestStrip
    {
        /// <summary>
        /// The list of T lines - batches with more than two T lines will require adaption
        /// to complete implementations on a strip by strip basis
        /// </summary>
        public List<LateralFlowTLine> TLines { get; set; }

        /// <summary>
        /// C line used to verify presence of analyte delivered to reaction matrix
        /// </summary>
        public LateralFlowCLine CLine { get; set; }

        /// <summary>
        /// Profile used to determine reflectance count quantity
        /// </summary>
        public float[] Profile { get; set; }

        /// <summary>
        /// Baseline values paired with Profile. Their alignment is assumed by index.
        /// </summary>
        public float[] Baseline { get; set; }

        public string StripImageBase64 { get; set; }
    }

}
