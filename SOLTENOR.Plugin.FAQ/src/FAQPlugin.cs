/*
 * Plugin type that the attribute marks as an IMenuItem contract provider; Load does nothing, and
 * PluginLoader registers it.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Plugins;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.FAQ
{
    [SOLTENORCodeContractProvider(typeof(IMenuItem))]
    public class FAQPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public FAQPlugin()
        {
        }

        public void Load()
        {
        }
    }
}
