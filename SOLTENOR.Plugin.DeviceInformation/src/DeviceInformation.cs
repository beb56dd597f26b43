/*
 * Reads the make, model, OS version, platform, a device identifier and battery readings through
 * Xamarin.Essentials and exposes them as settable properties behind IDeviceInformation. All values
 * are gathered once, in the constructor. The identifier takes a different path per platform: iOS
 * keeps a generated GUID in the resolved key store, while Android takes it from a
 * device-essentials service.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Essentials;

namespace SOLTENOR.Plugin.DeviceInformation
{
    public class DeviceInformation : SOLTENORPluginClass, IDeviceInformation
    {
        /// <summary>
        /// Each value is read only once here, so later battery or power changes don't show up
        /// unless a caller reassigns the properties.
        /// </summary>
        public DeviceInformation()
        {
            DeviceMake = GetMake();
            DeviceModel = GetModel();
            DeviceOS = GetOS();
            DeviceID = GetDeviceID();
            DeviceOSType = GetDeviceOSType();
            RemainingChargePercent = GetRemainingChargePercent();
            DeviceBatteryStatus = GetDeviceBatteryStatus();
            DevicePowerSource = GetDevicePowerSource();
        }

        private string GetMake()
        {
            return DeviceInfo.Manufacturer;
        }

        private string GetModel()
        {
            return DeviceInfo.Model;
        }

        private string GetOS()
        {
            return DeviceInfo.VersionString;
        }

        private string GetDeviceID()
        {
            // The platform's name string picks the branch; any platform other than iOS or Android
            // matches no case and returns the empty string.
            var deviceType = DeviceInfo.Platform.ToString();
            var deviceID = "";
            switch (deviceType)
            {
                case "iOS":
                    {
                        var keyStore = Soltenor.ResolveFirst<IKeyStore>();
                        // Reusing the stored value keeps the identifier the same across instances;
                        // the first run generates a GUID and saves it under "guid".
                        if (keyStore.HasKey("guid"))
                        {
                            deviceID = keyStore.GetKey("guid");
                        }
                        else
                        {
                            deviceID = Guid.NewGuid().ToString();
                            keyStore.SetKey("guid", deviceID);
                        }
                        break;
                    }
                case "Android":
                    {
                        var devEssService = Soltenor.Resolve<IDeviceEssentialsService>();
                        deviceID = devEssService.DeviceID;
                        break;
                    }
            }
            return deviceID;
        }

        private string GetDeviceOSType()
        {
            return DeviceInfo.Platform.ToString();
        }

        private int GetRemainingChargePercent()
        {
            // ChargeLevel is a fraction, so multiplying by 100 and casting truncates: 0.876
            // becomes 87.
            return (int)(Battery.ChargeLevel * 100);
        }

        private BatteryStatus GetDeviceBatteryStatus()
        {
            // This cast goes by underlying number, so BatteryStatus members must match Xamarin's
            // BatteryState values one for one.
            return (BatteryStatus)Battery.State;
        }

        private PowerSource GetDevicePowerSource()
        {
            // As with battery state, PowerSource must mirror Xamarin's BatteryPowerSource values
            // numerically.
            return (PowerSource)Battery.PowerSource;
        }

        public string DeviceMake { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceOS { get; set; }
        public string DeviceID { get; set; }
        public string DeviceOSType { get; set; }
        public int RemainingChargePercent { get; set; }
        public BatteryStatus DeviceBatteryStatus { get; set; }
        public PowerSource DevicePowerSource { get; set; }
    }
}
