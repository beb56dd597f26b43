using System.Threading.Tasks;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// Version control through the app compatibility plug-in: enabled when one is registered, it
    /// reads the minimum and latest builds from the server and compares this build with them.
    /// </summary>
    public class VersionControlService : IVersionControlService
    {
        private IAppCompatibility _appCompatibility;
        private bool _downloaded;

        public bool VersionControlServiceEnabled => Soltenor.TryResolveFirst(out _appCompatibility);

        public string UpdateURL => Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("VersionUpdateURL", string.Empty);

        public async Task Initialise()
        {
            if (Soltenor.TryResolveFirst(out _appCompatibility))
                _downloaded = await _appCompatibility.GetAppCompatibilityData();
        }

        /// <summary>Below the minimum build blocks; below the latest warns. Without the server's
        /// answer the version is not judged.</summary>
        public AuthenticationStatus IsVersionSupported()
        {
            if (_appCompatibility == null || !_downloaded)
                return AuthenticationStatus.Success;
            if (!_appCompatibility.IsMinimumBuild)
                return AuthenticationStatus.VersionNotSupported;
            if (!_appCompatibility.IsLatestBuild)
                return AuthenticationStatus.VersionDeprecated;
            return AuthenticationStatus.Success;
        }
    }
}
