/*
 * JSON-style response shape for an app compatibility check: a count and a list of results, each
 * pairing the app's latest and minimum supported versions with a phone support flag.
 */
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class AppCompatibilityDTO
    {
        public int count { get; set; }
        public List<AppCompatResults> results { get; set; }
    }

    public class AppCompatResults
    {
        public AppVersionUpdateDetails app { get; set; }
        public DeviceCompatibilityDetails phone { get; set; }
    }

    public class AppVersionUpdateDetails
    {
        public int latest_version { get; set; }
        public int minimum_supported_version { get; set; }
        public bool supported { get; set; }
    }

    public class DeviceCompatibilityDetails
    {
        /// <summary>
        /// Nullable, unlike the app's bool flag, so a missing value stays null instead of becoming
        /// false.
        /// </summary>
        public bool? supported { get; set; }
    }
}
