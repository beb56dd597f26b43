/*
 * Creates result models of a BaseResult type that has a parameterless constructor.
 */
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IResultModelFactory<T> where T : BaseResult, new()
    {
        T GetModel();
    }
}
