/*
 * Bootstrap action through which MvvmCross invokes PluginLoader to load this plugin.
 */
using MvvmCross.Platform.Plugins;

namespace SOLTENOR.Plugin.Authentication.Remote
{
	public class AuthenticationBasicPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
