using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// One strip within a reading, with its control line and any number of test lines.
    /// </summary>
    public interface ILateralFlowTestStrip
    {
        List<LateralFlowTLine> TLines { get; set; }

        LateralFlowCLine CLine { get; set; }

        //the reader's wavelength profile
        float[] Profile { get; set; }

        //the reader's wavelength baseline profile
        float[] Baseline { get; set; }

        /// <summary>
        /// Strip image as Base64 text, so it can be stored or sent as a plain string.
        /// </summary>
        string StripImageBase64 { get; set; }
    }
}
