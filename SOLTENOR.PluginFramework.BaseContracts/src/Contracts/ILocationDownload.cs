/*
 * One asynchronous run of a location download, reporting success as a bool.
 */
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface ILocationDownload
    {
        Task<bool> RunTask();
    }
}
