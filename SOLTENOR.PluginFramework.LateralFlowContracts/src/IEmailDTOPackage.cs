using System.Collections.Generic;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Package that creates the email data from a given data representation type (DTO)
    /// </summary>
    public interface IEmailDTOPackage
    {
        /// <summary>
        /// Builds the email fields as name and value pairs from an interpreted result.
        /// </summary>
        Dictionary<string, string> passEmail(LateralFlowTestInterpretedResult result);
    }
}
