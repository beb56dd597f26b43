/*
 * Opens the pre-scan, carousel and timer flows and finishes the pre-scan flow. Most of the open
 * calls also take a flag that says whether the timer has already started.
 */
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IPreScanFlow
    {
        //All PreScanFlows
        void OpenPreScanFlow(ApplicationResultModel result, bool timerStarted);
        void OpenCarouselFlow(ApplicationResultModel result, bool timerStarted);
        /// <summary>
        /// This carousel overload takes several results instead of one.
        /// </summary>
        void OpenCarouselFlow(List<ApplicationResultModel> results, bool timerStarted);
        void OpenTimerFlow(bool timerStarted, bool fromCarousel);

        void OpenCarouselFlow();

        void FinishPreScanFlow();
    }
}
