/*
 * Plugin entry type whose attribute declares that it provides the IMenuItem and IAboutPageStart
 * contracts; its constructor and Load do nothing.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
namespace SOLTENOR.Plugin.About
{
    [SOLTENORCodeContractProvider(typeof(IMenuItem), typeof(IAboutPageStart))]
    public class AboutPlugin : SOLTENORPluginBase, MvvmCross.Platform.Plugins.IMvxPlugin
    {
        public AboutPlugin()
        {
        }

        public void Load()
        {
        }
    }
}
