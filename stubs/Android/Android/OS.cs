// Stand-in for Mono.Android's Android.OS: bundles of extras, the build and version of the stand-in device, the boot
// clock and the external storage folder.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public interface IParcelable
    {
    }

    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        internal Bundle(Bundle other)
        {
            foreach (KeyValuePair<string, object> pair in other.Values)
            {
                Values[pair.Key] = pair.Value;
            }
        }

        public void PutInt(string key, int value)
        {
            Values[key] = value;
        }

        public void PutString(string key, string value)
        {
            Values[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public string GetString(string key)
        {
            return Values.TryGetValue(key, out object value) ? value as string : null;
        }

        internal int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        O = 26,
        P = 28
    }

    public static class Build
    {
        /// <summary>Apps on Android 8 and later without the phone-state permission read "unknown".</summary>
        public static string Serial => "unknown";

        public static class VERSION
        {
            /// <summary>The stand-in device runs API level 28.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public static class SystemClock
    {
        /// <summary>Milliseconds since the machine booted.</summary>
        public static long ElapsedRealtime()
        {
            return System.Environment.TickCount64;
        }
    }

    public static class Environment
    {
        /// <summary>The stand-in's external storage: the folder "sdcard" under the data folder.</summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(HostData.SubDirectory("sdcard"));
    }
}
