/*
 * Device contact actions: alert sound, vibration, email, email-or-SMS, opening a URL and dialling.
 * Optional arguments default to empty strings, false and a null path list, so EmailAsync needs
 * only the address.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IDeviceCommunicationAgent
    {
        void AlertNoise();
        void VibratePhone();
        Task EmailAsync(string toAddress, string subject = "", string message = "", bool isHtml = false, bool hasAttachment = false, string path = "");
        Task EmailOrSMS(string toAddress, string phoneNumber, string subject = "", string message = "", bool isHtml = false, bool hasAttachment = false, List<string> paths = null);
        Task Open(string url);
        Task Phone(string phoneNumber);
    }
}
