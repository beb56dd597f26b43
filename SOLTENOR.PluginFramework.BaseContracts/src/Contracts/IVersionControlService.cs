using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IVersionControlService
    {
        bool VersionControlServiceEnabled { get; }
        string UpdateURL { get; }
        Task Initialise();

        /// <summary>
        /// VersionDeprecated warns (below 200); VersionNotSupported (200 or above) blocks sign-in.
        /// </summary>
        AuthenticationStatus IsVersionSupported();
    }
}
