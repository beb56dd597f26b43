using System.Threading.Tasks;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// The dashboard plug-in is the "DashboardChoice" resource plus "Dashboard" (default
    /// "PanelDashboard"); the first dashboard provider is used when none has that name.
    /// </summary>
    public class DashboardSelecterService
    {
        public Task<IBasicDashboardStart> GetDashboard()
        {
            var choice = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("DashboardChoice", "Panel");
            var dashboard = Soltenor.Resolve<IPluginFactoryGeneric>().CreateByNameOrDefault<IBasicDashboardStart>(choice + "Dashboard");
            return Task.FromResult(dashboard);
        }
    }
}
