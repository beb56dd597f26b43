// Stand-in for Xamarin.Essentials.DeviceInfo and Battery: the device is the machine this runs on,
// playing the Android phone the app was made for (maker, model and battery from /sys where Linux
// has them).
using System;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        /// <summary>
        /// This stub defines only the Android platform, whereas Xamarin.Essentials' DevicePlatform
        /// also has iOS, UWP and other platforms.
        /// </summary>
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => _name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        /// <summary>"unknown" where the machine does not say, as Android reports it.</summary>
        public static string Manufacturer => ReadSys("/sys/class/dmi/id/sys_vendor") ?? "unknown";

        public static string Model => ReadSys("/sys/class/dmi/id/product_name") ?? Environment.MachineName;

        /// <summary>
        /// This gives the host operating system's version, not an Android release string as
        /// Xamarin.Essentials does on a phone.
        /// </summary>
        public static string VersionString => Environment.OSVersion.Version.ToString();

        /// <summary>
        /// This stub always reports Android, whatever machine it runs on, whereas
        /// Xamarin.Essentials reports the platform the app actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        internal static string ReadSys(string path)
        {
            try
            {
                var text = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
                return string.IsNullOrEmpty(text) ? null : text;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }

    public enum BatteryState
    {
        Unknown = 0,
        Charging = 1,
        Discharging = 2,
        Full = 3,
        NotCharging = 4,
        NotPresent = 5
    }

    public enum BatteryPowerSource
    {
        Unknown = 0,
        Battery = 1,
        AC = 2,
        Usb = 3,
        Wireless = 4
    }

    public static class Battery
    {
        private const string PowerSupplies = "/sys/class/power_supply";

        /// <summary>The first power supply of the given type ("Battery", "Mains", "USB"), or null.</summary>
        private static string Supply(string type)
        {
            if (!Directory.Exists(PowerSupplies))
            {
                return null;
            }
            return Directory.GetDirectories(PowerSupplies)
                .FirstOrDefault(dir => DeviceInfo.ReadSys(Path.Combine(dir, "type")) == type);
        }

        /// <summary>From 0 to 1; 1 where there is no battery.</summary>
        public static double ChargeLevel
        {
            get
            {
                var battery = Supply("Battery");
                var capacity = battery == null ? null : DeviceInfo.ReadSys(Path.Combine(battery, "capacity"));
                return capacity != null && int.TryParse(capacity, out var percent) ? percent / 100.0 : 1.0;
            }
        }

        public static BatteryState State
        {
            get
            {
                var battery = Supply("Battery");
                if (battery == null)
                {
                    return BatteryState.NotPresent;
                }
                switch (DeviceInfo.ReadSys(Path.Combine(battery, "status")))
                {
                    case "Charging": return BatteryState.Charging;
                    case "Discharging": return BatteryState.Discharging;
                    case "Full": return BatteryState.Full;
                    case "Not charging": return BatteryState.NotCharging;
                    default: return BatteryState.Unknown;
                }
            }
        }

        public static BatteryPowerSource PowerSource
        {
            get
            {
                foreach (var type in new[] { "Mains", "USB", "Wireless" })
                {
                    var supply = Supply(type);
                    if (supply != null && DeviceInfo.ReadSys(Path.Combine(supply, "online")) == "1")
                    {
                        return type == "Mains" ? BatteryPowerSource.AC : type == "USB" ? BatteryPowerSource.Usb : BatteryPowerSource.Wireless;
                    }
                }
                // No supply online: a battery runs the device; with neither, the machine runs on mains.
                return Supply("Battery") != null ? BatteryPowerSource.Battery : BatteryPowerSource.AC;
            }
        }
    }
}
