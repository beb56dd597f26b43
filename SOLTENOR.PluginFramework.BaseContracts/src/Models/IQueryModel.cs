using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// A query argument that stands for a list of values, e.g. for "IN (?)".
    /// </summary>
    public interface IQueryModel
    {
        IList<object> QueryValues { get; }
    }
}
