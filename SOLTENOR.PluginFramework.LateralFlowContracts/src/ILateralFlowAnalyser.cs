/*
 * Analyser contract that produces an ApplicationResultModel from an analysis agent and result
 * handler, then finishes or aborts.
 */
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface ILateralFlowAnalyser
    {
        Task<ApplicationResultModel> GetNewAnalysis(ILateralFlowAnalysisAgent analAgent, IResultHandler resHandler);

        void Finished();

        void Abort();
    }
}
