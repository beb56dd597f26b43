/*
 * Holds the user type and profile, takes write-only acceptance and build values, and exposes a
 * read-only AppVersionStatus.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IUserTypeManager
    {
        UserType UserType { get; set; }

        UserProfile UserProfile { get; set; }

        bool EulaAccepted { set; }

        int MinimumBuild { set; }

        int LatestBuild { set; }

        AuthenticationStatus AppVersionStatus { get; }
    }
}
