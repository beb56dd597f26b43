/*
 * Named interpreter agent contract that interprets an ApplicationResultModel with a result handler
 * and returns a bool.
 */
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface ILateralFlowInterpreterAgent
    {
        bool InterpretResult(ApplicationResultModel model, IResultHandler resHandler);

        string InterpreterAgentName { get; set; }
    }
}
