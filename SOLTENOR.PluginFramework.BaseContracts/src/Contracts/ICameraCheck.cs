using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface ICameraCheck
    {
        /// <summary>
        /// Runs a check scan; true when it passes.
        /// </summary>
        Task<bool> RunScanner();
    }
}
