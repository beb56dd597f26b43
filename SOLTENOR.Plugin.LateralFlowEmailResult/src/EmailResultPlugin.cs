/*
 * Registers EmailResultPlugin with Soltenor the first time EnsureLoaded runs on a PluginLoader,
 * normally the shared Instance. Later calls on that loader do nothing, and the plugin's own Load
 * is empty.
 */
using System.Runtime.CompilerServices;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowEmailResult
{
    [SOLTENORCodeContractProvider(typeof(IShareResult<ApplicationResultModel>))]
    public class EmailResultPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        /// <summary>
        /// Load the specified plugin.
        /// </summary>
        public void Load()
        { }
    }


    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();
        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            // The flag is set before registering, so a repeated call returns early even if
            // registration threw.
            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<EmailResultPlugin>();
        }

    }

}
