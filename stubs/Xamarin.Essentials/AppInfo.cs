// Stand-in for Xamarin.Essentials.AppInfo and VersionTracking: the app is the running program's
// entry assembly (name, product, version); the builds seen so far are kept in Preferences.
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        private static Assembly App => Assembly.GetEntryAssembly();

        /// <summary>The package name: the entry assembly's name.</summary>
        public static string PackageName => App?.GetName().Name ?? Process.GetCurrentProcess().ProcessName;

        /// <summary>The label: the entry assembly's product, else its name.</summary>
        public static string Name => App?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? PackageName;

        /// <summary>The version name: the informational version without its source revision.</summary>
        public static string VersionString
        {
            get
            {
                var version = App?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                return version != null ? version.Split('+')[0] : (App?.GetName().Version ?? new Version(1, 0)).ToString(3);
            }
        }

        /// <summary>
        /// The build: Android gives the integer versionCode here; the entry assembly's major version
        /// plays it (1 for 1.0.0.0, as NorroLix.Droid's manifest has versionCode 1).
        /// </summary>
        public static string BuildString => (App?.GetName().Version ?? new Version(1, 0, 0, 0)).Major.ToString();
    }

    public static class VersionTracking
    {
        private const string BuildsKey = "VersionTracking.Builds";
        private static readonly Lazy<bool> _firstLaunchForCurrentBuild = new Lazy<bool>(Track);

        /// <summary>True for the whole run in which the current build is first seen.</summary>
        public static bool IsFirstLaunchForCurrentBuild => _firstLaunchForCurrentBuild.Value;

        private static bool Track()
        {
            var build = AppInfo.BuildString;
            var builds = Preferences.Get(BuildsKey, string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries);
            if (builds.Contains(build))
            {
                return false;
            }
            Preferences.Set(BuildsKey, string.Join("|", builds.Append(build)));
            return true;
        }
    }
}
