using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Upload body {"results": [...]}.
    /// </summary>
    public class BaseResultPackage<T>
    {
        public List<T> results { get; set; }
    }
}
