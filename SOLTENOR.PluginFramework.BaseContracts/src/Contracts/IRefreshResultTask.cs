/*
 * Asynchronous refresh of results, with a bool result reporting success.
 */
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IRefreshResultTask
    {
        Task<bool> RunTask();
    }
}
