/*
 * Runs one asynchronous task that completes with a bool result.
 */
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IUserDataDownload
    {
        Task<bool> RunTask();
    }
}
