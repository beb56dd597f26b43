using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// The multitest file: its version and its tests.
    /// </summary>
    public class MultiTestJsonDataModel
    {
        public string Version { get; set; }

        public List<TestType> Tests { get; set; }
    }
}
