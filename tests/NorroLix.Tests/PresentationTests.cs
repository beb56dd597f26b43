/*
 * Checks which page the base presentation helpers create for a view-model request. A page the app
 * supplies for a view model is chosen over the plugin's own page, and the plugin's page is used
 * when the app has none.
 */
using MvvmCross.Core.ViewModels;
using SOLTENOR.Plugin.Dashboard.FourPanel;
using SOLTENOR.Plugin.RalvaRix;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xunit;

namespace NorroLix.Tests
{
    public class PresentationTests
    {
        /// <summary>
        /// Starts the shared app and server the first time a test needs them, and reuses that same
        /// session after that.
        /// </summary>
        public PresentationTests() => RunningApp.Ensure();

        [Fact]
        public void TheAppsPageIsChosenOverThePluginsOwn()
        {
            var page = new SOLTENORBasePresentationHelpers().CreatePage(new MvxViewModelRequest(typeof(PanelDashboardViewModel)), false);

            Assert.IsType<NorroLix.Core.PanelDashboardPage>(page);
        }

        [Fact]
        public void AViewModelWithNoAppPageGetsThePluginsPage()
        {
            var page = new SOLTENORBasePresentationHelpers().CreatePage(new MvxViewModelRequest(typeof(TimerViewModel)), false);

            Assert.IsType<TimerPage>(page);
        }
    }
}
