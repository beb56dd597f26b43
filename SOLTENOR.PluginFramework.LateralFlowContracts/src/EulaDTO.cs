/*
 * EULA response shape: a validity start kept as raw text and a list of URL entries.
 */
using System.Collections.Generic;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class EulaDTO
    {
        public string valid_from { get; set; }
        public List<URL> urls { get; set; }
    }
}
