/*
 * Plugin type that declares IAuthentication as the contract it provides; its Load method does
 * nothing.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Authentication.Remote
{
	[SOLTENORCodeContractProvider(new[] { typeof(IAuthentication) })]
	public class AuthenticationRemotePlugin : SOLTENORPluginBase, IMvxPlugin
	{
		public void Load()
		{
		}
	}
}
