/*
 * Schedules one-off delayed callbacks through Android's AlarmManager and runs them when the
 * matching broadcast arrives. ScheduleAlarm stores the Action in a static dictionary under a fresh
 * integer id and puts that id in the extras of a broadcast PendingIntent. The nested AlarmReceiver
 * reads the id back, runs the stored Action and removes it. CancelAlarm rebuilds an equivalent
 * PendingIntent from the id to cancel the system alarm and drops the Action. Because the callbacks
 * live only in this in-memory dictionary, an alarm that fires into a new process finds no entry
 * and does nothing.
 */
using Android.Content;
using Android.App;
using Android.OS;
using System.Collections.Generic;
using System.Linq;
using System;

using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class AlarmService : IAlarmService
    {
        /// <summary>
        /// Extras key that carries the alarm id from ScheduleAlarm to AlarmReceiver.
        /// </summary>
        private const string idKey = "ID_KEY";

        static AlarmManager _manager;
        static AlarmManager Manager => _manager ?? (_manager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService));

        /// <summary>
        /// Shared by the service and the receiver; keys are alarm ids, which are also the
        /// PendingIntent request codes.
        /// </summary>
        static Dictionary<int, Action> _alarms;
        static Dictionary<int, Action> Alarms => _alarms ?? (_alarms = new Dictionary<int, Action>());

        public int ScheduleAlarm(TimeSpan delay, Action action)
        {
            // Takes the lowest positive id not in use. For example, keys {1, 2, 4} give 3. Id 0 is
            // never handed out, so the receiver's default of 0 matches no alarm.
            var id = Enumerable.Range(1, int.MaxValue).Except(Alarms.Keys).First();
            Alarms.Add(id, action);

            var bundle = new Bundle();
            bundle.PutInt(idKey, id);

            var intent = new Intent(Application.Context, typeof(AlarmReceiver));
            intent.PutExtras(bundle);

            // The id doubles as the request code, so each alarm gets its own PendingIntent.
            // UpdateCurrent replaces the extras of an existing one with the same code.
            var pendingIntent = PendingIntent.GetBroadcast(
                Application.Context, id, intent, PendingIntentFlags.UpdateCurrent);

            // ElapsedRealtime counts from boot, so wall-clock changes do not shift the alarm. It
            // is not the wakeup variant. A 5 s delay at uptime 100000 ms fires at 105000 ms.
            Manager.SetExact(AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime() + (long)delay.TotalMilliseconds, pendingIntent);

            return id;
        }

        public void CancelAlarm(int id)
        {
            // Extras do not count in PendingIntent matching, so the same component and request
            // code find the alarm that ScheduleAlarm registered.
            var intent = new Intent(Application.Context, typeof(AlarmReceiver));
            var pendingIntent = PendingIntent.GetBroadcast(
                Application.Context, id, intent, PendingIntentFlags.UpdateCurrent);
            Manager.Cancel(pendingIntent);

            Alarms.Remove(id);
        }

        [BroadcastReceiver(Enabled = true)]
        public class AlarmReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                // A missing extra yields 0, which is never a scheduled id.
                var id = intent.GetIntExtra(idKey, 0);

                if (Alarms.TryGetValue(id, out Action action))
                {
                    action();
                    // Removal comes after the call, so an exception from the action leaves the
                    // entry in place.
                    Alarms.Remove(id);
                }
            }
        }
    }
}
