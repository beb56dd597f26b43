using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Interface defining the calls from a template view model.
    /// </summary>

    public interface ILateralFlowInterpreter
    {
        /// <summary>
        /// Responsbile for obtaining new inteprretation of LFIA image tests
        /// </summary>
        Task<ApplicationResultModel> GetNewInterpretedResult(IResultHandler resHandler, ILateralFlowAnalysisAgent analAgent);

        /// <summary>
        /// Notifies the task that the analysis has finished
        /// </summary>
        void Finished();

        /// <summary>
        /// Notifies the task that the interpretation has been aborted
        /// </summary>
        void Abort();
    }
}
