/*
 * Reads the device id, PackagesFileString and ringer mode, plays an alert and emails files;
 * EmailWithAttachments requires only the paths and chooser text.
 */
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IDeviceEssentialsService
    {
        string DeviceID { get; }
        string PackagesFileString { get; }
        DeviceRingerMode RingerStatus { get; }
        void AlertNoise();
        void EmailWithAttachments(List<string> filePaths, string clientChooserText, string toAddress = null, string subject = null, string message = null);
    }
}
