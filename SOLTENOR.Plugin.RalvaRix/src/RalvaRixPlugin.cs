/*
 * Plugin class whose attribute declares the four contracts it provides; both Load and the
 * constructor are empty.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.RalvaRix
{
	[SOLTENORCodeContractProvider(typeof(IRalvaRixController), typeof(iUIStage), typeof(IBasicDashboardStart), typeof(IThirdPartyEntryPoint))]
	public class RalvaRixPlugin : SOLTENORPluginBase, IMvxPlugin
	{
		public void Load()
		{
		}
		public RalvaRixPlugin()
		{
		}
	}
}
