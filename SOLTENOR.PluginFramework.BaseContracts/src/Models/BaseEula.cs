using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class BaseEula
    {
        /// <summary>
        /// Date text, read with DateTime.Parse.
        /// </summary>
        public string ValidFrom { get; set; }

        public List<URL> URLs { get; set; }
    }
}
