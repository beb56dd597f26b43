/*
 * Plugin type registered by PluginLoader. Its attribute declares IMenuItem and IResultHistoryStart
 * as the contracts it provides, and Load does nothing.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using Xamarin.Forms;
using SOLTENOR.Plugin.Messenger;
using Xamarin.Essentials;

namespace SOLTENOR.Plugin.ResultHistory.Basic
{
    [SOLTENORCodeContractProvider(typeof(IMenuItem), typeof(IResultHistoryStart))]
    public class ResultHistoryPlugin : SOLTENORPluginBase, IMvxPlugin
    {

        public ResultHistoryPlugin()
        {

        }

        public void Load()
        {
        }
    }
}
