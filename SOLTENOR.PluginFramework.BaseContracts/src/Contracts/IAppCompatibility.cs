using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// The server's build and device requirements for this app, as the version control and supported
    /// devices services read them.
    /// </summary>
    public interface IAppCompatibility
    {
        bool? IsDeviceSupported { get; }
        bool IsLatestBuild { get; }
        bool IsMinimumBuild { get; }
        int LatestBuild { get; }
        int MinimumBuild { get; }
        Task<bool> GetAppCompatibilityData();
    }
}
