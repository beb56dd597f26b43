/*
 * Checks how the generic plug-in factory picks a provider of a contract by name. It accepts the
 * provider's full or short class name, or the class name of the provider's plug-in. For an unknown
 * name, it returns the first provider when a default is allowed.
 */
using SOLTENOR.Plugin.Dashboard.FourPanel;
using SOLTENOR.Plugin.RalvaRix;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xunit;

namespace NorroLix.Tests
{
    public class GenericFactoryTests
    {
        public GenericFactoryTests() => RunningApp.Ensure();

        /// <summary>
        /// Resolved on every use, after the constructor has made sure the app is running.
        /// </summary>
        private static IPluginFactoryGeneric Factory => Soltenor.Resolve<IPluginFactoryGeneric>();

        [Fact]
        public void CreatesTheProviderNamedByItsFullOrShortClassName()
        {
            var controller = Soltenor.ResolveFirst<IRalvaRixController>();

            Assert.Same(controller, Factory.Create<IBasicDashboardStart>("SOLTENOR.Plugin.RalvaRix.RalvaRixController"));
            // The short name reaches the same single controller instance as the full name.
            Assert.Same(controller, Factory.Create<IBasicDashboardStart>("RalvaRixController"));
            Assert.IsType<PanelDashboardStart>(Factory.Create<IBasicDashboardStart>("PanelDashboardStart"));
        }

        [Fact]
        public void CreatesTheProviderOfThePluginNamed()
        {
            // DashboardSelecterService asks for "<choice>Dashboard": SOLTENOR.Plugin.Dashboard.FourPanel's plug-in class is PanelDashboard.
            Assert.IsType<PanelDashboardStart>(Factory.Create<IBasicDashboardStart>("PanelDashboard"));
            Assert.IsType<RalvaRixController>(Factory.Create<IBasicDashboardStart>("RalvaRixPlugin"));
        }

        [Fact]
        public void AnUnknownNameFallsBackToTheFirstProviderOrThrows()
        {
            Assert.IsType<PanelDashboardStart>(Factory.CreateByNameOrDefault<IBasicDashboardStart>("Eldenia"));
            // Without a default, an unknown name throws.
            Assert.ThrowsAny<System.Exception>(() => Factory.Create<IBasicDashboardStart>("Eldenia"));
        }
    }
}
