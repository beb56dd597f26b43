/*
 * Exposes a device-modified flag and an authorisation request that answers through success or
 * failure callbacks.
 */
using System;
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IDeviceSecurity
    {
        bool IsDeviceModified { get; }

        void RequestAuthorization(Func<Task> onSuccess, Func<Task> onFailure);
    }
}
