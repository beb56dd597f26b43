/*
 * Sign-in contract: Authenticate and PerformStartingChecks yield an AuthenticationStatus, while
 * RefreshAuthentication and AuthenticateThirdParty wrap one with session data in an
 * AuthenticationResponse.
 */
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IAuthentication
    {
        AuthenticationMethod AuthMethod { get; }

        SessionData CurrentSession { get; set; }

        Task<AuthenticationStatus> Authenticate(string username, string password, bool acceptBioReAuth = false);

        Task<AuthenticationResponse> RefreshAuthentication();

        Task<AuthenticationResponse> AuthenticateThirdParty();

        Task<AuthenticationStatus> PerformStartingChecks();

        void KillSession();
    }
}
