using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface ISupportedDevicesService
    {
        bool SupportedDevicesEnabled { get; }
        Task Initialise();
        DeviceSupportedStatus IsDeviceSupported();

        /// <summary>
        /// True when the device has a screen lock set.
        /// </summary>
        bool DeviceLockCheck();
    }
}
