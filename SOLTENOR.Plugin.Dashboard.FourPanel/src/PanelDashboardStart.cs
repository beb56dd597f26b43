/*
 * Entry point for the dashboard contract. Both Start overloads navigate to
 * PanelDashboardViewModel, and the second ignores its location and schedule arguments.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace SOLTENOR.Plugin.Dashboard.FourPanel
{
    public class PanelDashboardStart: MvxNavigatingObject, IBasicDashboardStart
    {
        public void Start()
        {
            base.ShowViewModel<PanelDashboardViewModel>();
        }

        public void Start(int locationId, bool isScheduled)
        {
            base.ShowViewModel<PanelDashboardViewModel>();

        }
    }
}
