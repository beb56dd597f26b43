using System.Threading.Tasks;
using Android.App;
using Android.Content;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// Whether this phone is supported, from the app compatibility plug-in's answer for its model;
    /// a phone the server does not know is judged by the SupportedDevicesOnly and WarnUnsupported
    /// settings. The device lock comes from Android's keyguard.
    /// </summary>
    public class SupportedDevicesService : ISupportedDevicesService
    {
        private IAppCompatibility _appCompatibility;

        public bool SupportedDevicesEnabled => _appCompatibility != null;

        public async Task Initialise()
        {
            if (Soltenor.TryResolveFirst(out IAppCompatibility appCompatibility) && await appCompatibility.GetAppCompatibilityData())
                _appCompatibility = appCompatibility;
        }

        public DeviceSupportedStatus IsDeviceSupported()
        {
            var resources = Soltenor.ResolveFirst<IResourceProxy>();
            var supported = _appCompatibility?.IsDeviceSupported;
            if (supported == false || (supported == null && resources.GetResource("SupportedDevicesOnly", false)))
                return DeviceSupportedStatus.DeviceNotSupported;
            if (supported == null && resources.GetResource("WarnUnsupported", false))
                return DeviceSupportedStatus.DeviceNotRecommended;
            return DeviceSupportedStatus.DeviceSupported;
        }

        public bool DeviceLockCheck()
            => ((KeyguardManager)Application.Context.GetSystemService(Context.KeyguardService)).IsDeviceSecure;
    }
}
