/*
 * Gives subscribers a shared half-second tick: the constructor starts one repeating Xamarin.Forms
 * timer on the main thread that invokes the subscribed actions in list order. TimerPlugin ties the
 * plugin to the ITimer contract.
 */
using System;
using System.Collections.Generic;
using SOLTENOR.PluginFramework;
using Xamarin.Forms;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Timer
{
    public class Timer: SOLTENORPluginClass, ITimer
    {
        public TimeSpan Tick { get; private set; }
        private List<Action> _actions;

        public Timer()
        {
            Tick = new TimeSpan(0, 0, 0, 0, 500);

            _actions = new List<Action>();

            Device.BeginInvokeOnMainThread(() =>
            {
                Device.StartTimer(Tick, () =>
                {
                    // Count is reread on each pass, so an action subscribed during a tick still
                    // runs in that tick.
                    for (int c = 0; c < _actions.Count; c++)
                    {
                        _actions[c].Invoke();
                    }
                    // Returning true makes Device.StartTimer repeat, so this timer never stops.
                    return true;
                });
            });
        }

        public void Subscribe(Action action)
        {
            _actions.Add(action);
        }

        public void Unsubscribe(Action action)
        {
            _actions.Remove(action);
        }


        public void ClearTimers()
        {
            // The tick callback reads _actions each time, so it picks up the empty list and
            // earlier subscribers stop running.
            _actions = new List<Action>();
        }

        public void StartTimer(TimeSpan tick, Func<bool> timerAction)
        {
            // Runs apart from the subscriber list; it repeats until timerAction returns false.
            Device.StartTimer(tick, timerAction);
        }
    }

    [SOLTENORCodeContractProviderAttribute(typeof(ITimer))]
    public class TimerPlugin: SOLTENORPluginBase, IMvxPlugin
    {
       public void Load() { }
    }
}
