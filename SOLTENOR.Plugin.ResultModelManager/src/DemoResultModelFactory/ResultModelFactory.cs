/*
 * Each GetModel call returns a new default ApplicationResultModel, which makes this the
 * framework's result-model factory.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.DemoResultModelFactory
{
    public class ResultModelFactory : SOLTENORPluginViewModel, IResultModelFactory<ApplicationResultModel>
    {
        public ApplicationResultModel GetModel()
        {
            return new ApplicationResultModel();
        }
    }
}
