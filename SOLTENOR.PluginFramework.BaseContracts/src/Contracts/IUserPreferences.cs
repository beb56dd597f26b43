/*
 * Holds the current session id and the signed-in user's profile, both settable.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IUserPreferences
    {
        string CurrentSessionID { get; set; }
        BaseUserProfile CurrentUser { get; set; }
    }
}
