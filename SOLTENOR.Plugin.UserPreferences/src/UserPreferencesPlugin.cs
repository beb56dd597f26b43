/*
 * Marks the plugin as the provider for IUserPreferences through an attribute; its Load does
 * nothing.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.UserPreferences
{
	[SOLTENORCodeContractProvider(typeof(IUserPreferences))]
	public class UserPreferencesPlugin: SOLTENORPluginBase, MvvmCross.Platform.Plugins.IMvxPlugin
	{
        public void Load()
        {
        }
    }
}
