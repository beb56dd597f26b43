// Stand-in for Android's activity manager: starts the app's launcher activity, creates the activity class an
// intent names and runs the activity life cycle (OnCreate, OnStart, OnResume, OnPause, OnStop, OnDestroy),
// the back stack, single-top delivery, no-history activities and results to the starting activity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;

namespace Android.App
{
    public static class ActivityHost
    {
        private static readonly object _lock = new object();
        private static readonly List<Activity> _stack = new List<Activity>();
        private static readonly Queue<Action> _pending = new Queue<Action>();
        private static bool _running;

        /// <summary>
        /// Hands a step to the host's main thread. Set by the host program; when unset, steps run on the thread
        /// that asked for them, one after another, after the life-cycle call in progress returns (as on Android).
        /// </summary>
        public static Action<Action> MainThread { get; set; }

        /// <summary>Hands the step to the main thread (see MainThread).</summary>
        internal static void OnMainThread(Action step)
        {
            (MainThread ?? (a => a()))(step);
        }

        /// <summary>The activity at the top of the back stack, or null when none is open.</summary>
        public static Activity Current
        {
            get
            {
                lock (_lock)
                {
                    return _stack.LastOrDefault();
                }
            }
        }

        /// <summary>Starts the activity marked MainLauncher in the app's assembly, as the launcher does.</summary>
        /// <summary>The launch intent carries the given string extras, as another app's launch would.</summary>
        public static void Launch(Assembly appAssembly, IDictionary<string, string> extras = null)
        {
            Type launcher = appAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new ActivityNotFoundException($"No activity with MainLauncher = true in {appAssembly.GetName().Name}");
            Application.Instance.AppPackageName = appAssembly.GetName().Name;
            // A phone always has a language: the one the environment names (LANG, LC_ALL), else English.
            if (CultureInfo.CurrentCulture.Equals(CultureInfo.InvariantCulture))
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
            }
            // The app's private files folder is the device's, as Android gives each app its own. .NET 8+
            // reads "Personal" as HOME/Documents and answers "" (the working folder) while it is missing.
            System.Environment.SetEnvironmentVariable("HOME", HostData.SubDirectory("files"));
            HostData.SubDirectory(System.IO.Path.Combine("files", "Documents"));
            var intent = new Intent(Application.Context, launcher);
            foreach (var extra in extras ?? new Dictionary<string, string>())
            {
                intent.PutExtra(extra.Key, extra.Value);
            }
            Start(Application.Context, intent, -1);
        }

        internal static void Start(Context from, Intent intent, int requestCode)
        {
            Type type = Resolve(intent);
            if (type == null)
            {
                if (intent.Action == Intent.ActionChooser)
                {
                    // The share sheet of the stand-in device: it tells what it was asked to share.
                    HostData.Report("ActivityManager", $"chooser \"{intent.Extra(Intent.ExtraTitle)}\": {intent.Extra(Intent.ExtraIntent)}");
                    return;
                }

                // As Android's activity manager logs it: the intent (component and extras) that found no activity.
                HostData.Report("ActivityManager", "no activity for " + intent);
                throw new ActivityNotFoundException(intent.Component != null
                    ? $"Unable to find explicit activity class {{{intent.Component}}}"
                    : $"No Activity found to handle {intent}");
            }

            Enqueue(() => LaunchNow(type, intent, from as Activity, requestCode));
        }

        internal static void Finish(Activity activity)
        {
            Enqueue(() => FinishNow(activity));
        }

        private static Type Resolve(Intent intent)
        {
            if (intent.TargetType != null)
            {
                return typeof(Activity).IsAssignableFrom(intent.TargetType) ? intent.TargetType : null;
            }

            if (intent.Component == null)
            {
                return null;
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(intent.Component.ClassName, false);
                if (type != null && typeof(Activity).IsAssignableFrom(type))
                {
                    return type;
                }
            }

            return null;
        }

        internal static void Enqueue(Action step)
        {
            lock (_lock)
            {
                _pending.Enqueue(step);
                if (_running)
                {
                    return;
                }

                _running = true;
            }

            OnMainThread(Drain);
        }

        private static void Drain()
        {
            try
            {
                while (true)
                {
                    Action step;
                    lock (_lock)
                    {
                        if (_pending.Count == 0)
                        {
                            _running = false;
                            return;
                        }

                        step = _pending.Dequeue();
                    }

                    step();
                }
            }
            catch
            {
                lock (_lock)
                {
                    _pending.Clear();
                    _running = false;
                }

                throw;
            }
        }

        private static void LaunchNow(Type type, Intent intent, Activity caller, int requestCode)
        {
            Activity top = Current;
            ActivityAttribute attribute = type.GetCustomAttribute<ActivityAttribute>();
            bool singleTop = intent.Flags.HasFlag(ActivityFlags.SingleTop) || attribute?.LaunchMode == LaunchMode.SingleTop;
            if (top != null && !top.IsFinishing && top.GetType() == type && singleTop)
            {
                top.PerformPause();
                top.PerformNewIntent(intent);
                top.PerformResume();
                return;
            }

            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            activity.Caller = requestCode >= 0 ? caller : null;
            activity.RequestCode = requestCode;
            if (top != null && !top.IsFinishing)
            {
                top.PerformPause();
            }

            lock (_lock)
            {
                _stack.Add(activity);
            }

            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            if (top != null && !top.IsFinishing)
            {
                top.PerformStop();
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    top.IsFinishing = true;
                    Remove(top);
                    top.PerformDestroy();
                }
            }
        }

        private static void FinishNow(Activity activity)
        {
            bool wasTop;
            lock (_lock)
            {
                if (!_stack.Contains(activity))
                {
                    return;
                }

                wasTop = _stack.Last() == activity;
            }

            activity.IsFinishing = true;
            if (!wasTop)
            {
                Remove(activity);
                activity.PerformDestroy();
                return;
            }

            activity.PerformPause();
            Remove(activity);
            Activity next = Current;
            if (next != null)
            {
                next.PerformRestart();
                next.PerformStart();
                if (activity.Caller == next)
                {
                    // Nothing in the app sets a result, so an activity started for a result hands back Canceled.
                    next.PerformActivityResult(activity.RequestCode, Result.Canceled, null);
                }

                next.PerformResume();
            }

            activity.PerformStop();
            activity.PerformDestroy();
        }

        private static void Remove(Activity activity)
        {
            lock (_lock)
            {
                _stack.Remove(activity);
            }
        }
    }
}
