/*
 * Its attribute declares that this plugin provides the result-model factory and result repository
 * contracts. Load performs no work.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.ResultModelManager
{
    [SOLTENORCodeContractProvider(typeof(IResultModelFactory<ApplicationResultModel>),
        typeof(IResultRepository<ApplicationResultModel>))]
    public class ResultModelManagerPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {
        }
    }
}
