/*
 * Analysis agent contract that returns an ApplicationResultModel for a result handler and can be
 * finished or aborted. It sets its cancellation token from a handler and exposes ResultDALREBEX
 * and FaultyStrips.
 */
using System.Threading.Tasks;
using SOLTENOR.PluginFramework.BaseContracts;
using JalmeTix.Imaging.PointModel;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface ILateralFlowAnalysisAgent
    {
        Task<ApplicationResultModel> GetAnalysis(IResultHandler resHandler);

        void Finished();

        void Abort();

        void SetAnalysisAgentCancellationToken(IResultHandler resHandler);

        EResultDALREBEX ResultDALREBEX { get; set; }

        FaultyStrip[] FaultyStrips { get; set; }
    }
}
