/*
 * Declares no members; IUserPreferences.CurrentUser is typed with this class.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class BaseUserProfile
    {
    }
}
