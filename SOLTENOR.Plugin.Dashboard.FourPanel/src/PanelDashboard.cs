/*
 * Declares, through its attribute, the IMenuItem and IBasicDashboardStart contracts this dashboard
 * plugin supplies; its Setup and Load steps do nothing.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Dashboard.FourPanel
{
    [SOLTENORCodeContractProvider(typeof(IMenuItem), typeof(IBasicDashboardStart))]
    public class PanelDashboard : SOLTENORPluginBase, IMvxPlugin
    {
        public static void Setup()
        {
        }

        public void Load()
        {
        }
    }
}
