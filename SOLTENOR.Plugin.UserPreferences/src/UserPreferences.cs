/*
 * Holds the current session ID and user profile as settable properties for IUserPreferences.
 */
namespace SOLTENOR.Plugin.UserPreferences {
    public class UserPreferences : PluginFramework.BaseContracts.IUserPreferences  {
      public string CurrentSessionID { get ; set ; }
      public PluginFramework.BaseContracts.BaseUserProfile CurrentUser { get ; set ; }

    }
}
