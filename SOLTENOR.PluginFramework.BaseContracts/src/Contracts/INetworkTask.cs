/*
 * A single asynchronous network task whose bool result reports success.
 */
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface INetworkTask
    {
        Task<bool> RunTask();
    }
}
