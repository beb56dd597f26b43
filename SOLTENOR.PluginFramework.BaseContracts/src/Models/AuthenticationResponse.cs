/*
 * A sign-in status paired with the session data returned alongside it.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class AuthenticationResponse
    {
        public AuthenticationStatus Status { get; set; }

        public SessionData ReturnedSessionData { get; set; }
    }
}
