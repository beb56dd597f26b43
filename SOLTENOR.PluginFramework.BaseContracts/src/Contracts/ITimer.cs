using System;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface ITimer
    {
        /// <summary>
        /// The period of the shared timer that runs the subscribed actions.
        /// </summary>
        TimeSpan Tick { get; }
        void Subscribe(Action action);
        void Unsubscribe(Action action);
        void ClearTimers();
        void StartTimer(TimeSpan tick, Func<bool> timerAction);
    }
}
