/*
 * Plugin type marked as providing the IResultHandler contract; its MvvmCross Load hook is empty,
 * so registration is done by PluginLoader.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using MvvmCross.Platform.Plugins;

namespace SOLTENOR.Plugin.LateralFlowResultHandler
{

    [SOLTENORCodeContractProvider(typeof(IResultHandler))]
    public class LateralFlowResultHandlerPlugin : SOLTENORPluginBase, IMvxPlugin
	{
        public LateralFlowResultHandlerPlugin()
        {
        }

        public void Load()
		{

		}
	}


}
