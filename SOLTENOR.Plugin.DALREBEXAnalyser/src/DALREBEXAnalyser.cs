/*
 * Wraps an analysis agent so each call hands back one result while a background task is already
 * fetching the next. The first GetNewAnalysis call creates fresh cancellation and completion
 * sources and starts a loop that polls the agent until a result is OK or collection is done. The
 * loop stores that result and completes the shared completion source. Each call takes a stored
 * result or awaits that source, clears the result and starts another fetch. Finished and Abort
 * cancel the loop, notify the agent and reset, so the next call starts over.
 */
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

using JalmeTix.Imaging;
using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.ImageBasics;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

using System;
using System.Threading;
using System.Threading.Tasks;

using Environment = System.Environment;

namespace SOLTENOR.Plugin.DALREBEXAnalyser
{
    public class DALREBEXAnalyser : SOLTENORPluginClass, ILateralFlowAnalyser
    {
        /// <summary>
        /// Read by every fetch started since the last start; cancelling it stops all of their
        /// loops.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Replaced at each fetch start, so it always belongs to the newest fetch.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;
        private ILateralFlowAnalysisAgent _analysisAgent;
        private ApplicationResultModel _latestAnalysis;
        /// <summary>
        /// Cleared by Finished and Abort, so a result left from before a restart is not returned.
        /// </summary>
        private bool _latestAnalysisValid;
        /// <summary>
        /// Remains false until the first GetNewAnalysis call and is reset by Finished and Abort.
        /// </summary>
        private bool _started;

        private ILoggerService _logger;

        public DALREBEXAnalyser()
        {
            _started = false;

            _logger = Soltenor.Resolve<ILoggerService>();
        }

        public async Task<ApplicationResultModel> GetNewAnalysis(ILateralFlowAnalysisAgent analAgent, IResultHandler resHandler)
        {
            _analysisAgent = analAgent;
            if (!_started)
            {
                _started = true;
                _cts = new CancellationTokenSource();
                _tcs = new TaskCompletionSource<bool>();

                _analysisAgent.SetAnalysisAgentCancellationToken(resHandler);

                GetAnotherAnalysis(resHandler);
            }

            ApplicationResultModel analysis;

            // A fetch that already finished is returned at once, without waiting.
            if (_latestAnalysis != null && _latestAnalysisValid)
            {
                analysis = _latestAnalysis;
                _latestAnalysis = null;
            }
            else
            {
                // The source created in the start block has already been replaced by the fetch
                // just started, so this waits on that fetch.
                await _tcs.Task;
                analysis = _latestAnalysis;
                _latestAnalysis = null;
            }

            // Starts the next fetch before returning, so the following call may find a result
            // ready.
            GetAnotherAnalysis(resHandler);

            return analysis;
        }

        void GetAnotherAnalysis(IResultHandler resHandler)
        {
            ApplicationResultModel latestAnalysis;

            // The loop keeps local copies, so it completes its own source and checks its own token
            // even after the fields are replaced.
            var tcs = new TaskCompletionSource<bool>();
            _tcs = tcs;
            var cts = _cts;

            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        if (cts.IsCancellationRequested)
                        {
                            break;
                        }

                        latestAnalysis = await _analysisAgent.GetAnalysis(resHandler);

                        if (!cts.IsCancellationRequested)
                        {
                            // A null result, or one neither OK nor collection-done, is dropped and
                            // the agent is polled again.
                            if (latestAnalysis != null && (latestAnalysis.IsAnalysisOk || latestAnalysis.IsCollectionDone))
                            {
                                _latestAnalysis = latestAnalysis;
                                _latestAnalysisValid = true;
                                tcs.SetResult(true);
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // Also reached when cancellation arrives during the await; that result is
                        // discarded.
                        break;
                    }
                }
                catch (OperationCanceledException)
                {

                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
                finally
                {
                    // Has no effect after a result or an exception; otherwise the awaiting caller
                    // gets a cancellation instead of waiting forever.
                    tcs.TrySetCanceled();
                }
            }, _cts.Token);
        }

        /// <summary>
        /// Invalidates the stored result, so the next GetNewAnalysis creates new sources and waits
        /// for a fresh result.
        /// </summary>
        public void Finished()
        {
            if (_cts != null)
            {
                _cts.Cancel();
            }
            if (_analysisAgent != null)
            {
                _analysisAgent.Finished();
            }
            _started = false;
            _latestAnalysisValid = false;
            _logger.Log(LogLevel.Debug, "DALREBEXAnalyser: Finished");
        }

        /// <summary>
        /// Works like Finished, but forwards Abort to the agent.
        /// </summary>
        public void Abort()
        {
            if (_cts != null)
            {
                _cts.Cancel();
            }
            if (_analysisAgent != null)
            {
                _analysisAgent.Abort();
            }
            _started = false;
            _latestAnalysisValid = false;
            _logger.Log(LogLevel.Debug, "DALREBEXAnalyser: Aborted");
        }
    }
}
