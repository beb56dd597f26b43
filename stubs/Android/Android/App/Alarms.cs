// Stand-in for Mono.Android's AlarmManager and PendingIntent: alarms fire through timers, and a pending intent
// delivers its intent to its broadcast receiver or starts its activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum AlarmType
    {
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private static readonly List<PendingIntent> _issued = new List<PendingIntent>();
        private readonly bool _broadcast;
        private readonly Context _context;
        private readonly int _requestCode;

        private PendingIntent(bool broadcast, Context context, int requestCode, Intent intent)
        {
            _broadcast = broadcast;
            _context = context;
            _requestCode = requestCode;
            Intent = intent;
        }

        private Intent Intent { get; set; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return Get(true, context, requestCode, intent, flags);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return Get(false, context, requestCode, intent, flags);
        }

        /// <summary>
        /// As on Android, asking again for the same kind, request code and target gives the same pending intent;
        /// UpdateCurrent replaces its intent's extras with the new ones.
        /// </summary>
        private static PendingIntent Get(bool broadcast, Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (_issued)
            {
                PendingIntent same = _issued.FirstOrDefault(p => p._broadcast == broadcast && p._requestCode == requestCode && SameTarget(p.Intent, intent));
                if (same == null)
                {
                    same = new PendingIntent(broadcast, context, requestCode, intent);
                    _issued.Add(same);
                }
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                {
                    same.Intent = intent;
                }

                return same;
            }
        }

        private static bool SameTarget(Intent a, Intent b)
        {
            return a.Action == b.Action && a.TargetType == b.TargetType && a.Component?.ToString() == b.Component?.ToString();
        }

        internal void Send()
        {
            if (!_broadcast)
            {
                _context.StartActivity(Intent);
                return;
            }

            // Only the receiver class named by the intent gets the intent; one naming no receiver
            // class is dropped. Android, by contrast, delivers it to every registered receiver
            // whose filter matches.
            Type receiver = Intent.TargetType;
            if (receiver != null && typeof(BroadcastReceiver).IsAssignableFrom(receiver))
            {
                ((BroadcastReceiver)Activator.CreateInstance(receiver, true)).OnReceive(_context, Intent);
            }
        }
    }

    public sealed class AlarmManager : Java.Lang.Object
    {
        private readonly Dictionary<PendingIntent, Timer> _alarms = new Dictionary<PendingIntent, Timer>();

        /// <summary>Fires the pending intent when SystemClock.ElapsedRealtime reaches triggerAtMillis.</summary>
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            // The alarm type is ignored, and both kinds fire alike against
            // SystemClock.ElapsedRealtime. On Android, only the Wakeup kind wakes a sleeping
            // device.
            long due = Math.Max(0, triggerAtMillis - SystemClock.ElapsedRealtime());
            lock (_alarms)
            {
                Cancel(operation);
                Timer timer = null;
                timer = new Timer(_ => Fire(operation, timer), null, Timeout.Infinite, Timeout.Infinite);
                _alarms[operation] = timer;
                timer.Change(due, Timeout.Infinite);
            }
        }

        public void Cancel(PendingIntent operation)
        {
            lock (_alarms)
            {
                if (_alarms.Remove(operation, out Timer timer))
                {
                    timer.Dispose();
                }
            }
        }

        private void Fire(PendingIntent operation, Timer timer)
        {
            lock (_alarms)
            {
                if (!_alarms.TryGetValue(operation, out Timer current) || current != timer)
                {
                    return;
                }

                _alarms.Remove(operation);
                timer.Dispose();
            }

            ActivityHost.OnMainThread(operation.Send);
        }
    }
}
