/*
 * Runs a lateral flow test to a result by pairing an analyser, taken from the Soltenor container,
 * with an interpreter agent chosen by name from the test type or a default name.
 * GetNewInterpretedResult keeps asking the analyser for a fresh analysis and hands each one to the
 * agent until collection is reported done or the agent accepts the result, then calls Finished.
 * Finished and Abort both cancel the shared token source and pass the call on to the first
 * registered analyser, and each run replaces that source with a new one.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using System.Threading;
using System.Threading.Tasks;

namespace SOLTENOR.Plugin.LateralFlowInterpreter
{
    public class Interpreter : SOLTENORPluginClass, ILateralFlowInterpreter
    {
        private IPluginFactory<ILateralFlowInterpreterAgent> _lateralFlowInterpreterAgentFactory;
        private CancellationTokenSource _cts;
        private ILoggerService _logger;

        public Interpreter()
        {
            _cts = new CancellationTokenSource();
            _logger = Soltenor.Resolve<ILoggerService>();
        }

        public async Task<ApplicationResultModel> GetNewInterpretedResult(IResultHandler resHandler, ILateralFlowAnalysisAgent analAgent)
        {
            _lateralFlowInterpreterAgentFactory = Soltenor.Resolve<IPluginFactory<ILateralFlowInterpreterAgent>>();
            // A new token source for each run, so a cancel left over from an earlier Finished or
            // Abort does not cancel this run as it starts.
            _cts = new CancellationTokenSource();
            IPluginFactoryGeneric pluginFactoryGeneric = Soltenor.Resolve<IPluginFactoryGeneric>();

            ILateralFlowInterpreterAgent interpreterAgent;
            // With no agent name on the test type, the default interpreter agent plugin name is
            // used instead.
            if (resHandler.TestType.InterpreterAgent == null)
            {
                interpreterAgent = pluginFactoryGeneric.CreateByNameOrDefault<ILateralFlowInterpreterAgent>("Plugin.LateralFlowInterpreterAgent.InterpreterAgent");
                _logger.Log(LogLevel.Debug, $"LateralFlowInterpreter: Interpreter Agent Resolved - Plugin.LateralFlowInterpreterAgent.InterpreterAgent");
            }
            else
            {
                interpreterAgent = pluginFactoryGeneric.CreateByNameOrDefault<ILateralFlowInterpreterAgent>(resHandler.TestType.InterpreterAgent);
                _logger.Log(LogLevel.Debug, $"LateralFlowInterpreter: Interpreter Agent Resolved - {resHandler.TestType.InterpreterAgent}");
            }
            ILateralFlowAnalyser analyser = Soltenor.ResolveFirst<ILateralFlowAnalyser>();
            _logger.Log(LogLevel.Debug, $"LateralFlowInterpreter: Analyser Resolved");


            ApplicationResultModel resultModel = null;
            try
            {
                await Task.Run(async () =>
                {
                    // Do-while, so at least one analysis is fetched; the loop ends once collection
                    // is done or InterpretResult returns true for the latest model.
                    do
                    {
                        resultModel = await analyser.GetNewAnalysis(analAgent, resHandler);


                    } while (!resultModel.IsCollectionDone && !interpreterAgent.InterpretResult(resultModel, resHandler));
                },
                 _cts.Token);
            }
            catch (OperationCanceledException)
            {

            }

            // Reached after a normal finish or a swallowed cancellation; resultModel is still null
            // if cancellation came before any analysis completed.
            Finished();
            return resultModel;
        }

        public void Finished()
        {
            _cts?.Cancel();
            Soltenor.ResolveFirst<ILateralFlowAnalyser>().Finished();
            
            _logger.Log(LogLevel.Debug, $"LateralFlowInterpreter: Finished");
        }

        public void Abort()
        {
            _cts?.Cancel();
            Soltenor.ResolveFirst<ILateralFlowAnalyser>().Abort();
            _logger.Log(LogLevel.Debug, $"LateralFlowInterpreter: Aborted");
        } 
    }
}
