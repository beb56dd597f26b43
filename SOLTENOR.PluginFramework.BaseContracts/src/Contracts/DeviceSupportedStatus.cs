/*
 * Verdict of SupportedDevicesService.IsDeviceSupported; DeviceSupported is 0, the default value.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public enum DeviceSupportedStatus
    {
        DeviceSupported,
        DeviceNotRecommended,
        DeviceNotSupported
    }
}
