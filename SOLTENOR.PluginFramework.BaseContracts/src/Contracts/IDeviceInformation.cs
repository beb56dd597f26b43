/*
 * Read-only strings describing the device: id, make, model, OS and OS type.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IDeviceInformation
    {
        string DeviceID { get; }
        string DeviceMake { get; }
        string DeviceModel { get; }
        string DeviceOS { get; }
        string DeviceOSType { get; }
    }
}
