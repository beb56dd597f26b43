/*
 * Checks how the plug-in registry chooses among several providers of one contract. ResolveFirst
 * returns the first one registered, and ResolveAll keeps registration order. A contract with no
 * provider resolves to nothing, and each provider class is built only once.
 */
using System.Linq;
using SOLTENOR.Plugin.Dashboard.FourPanel;
using SOLTENOR.Plugin.RalvaRix;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xunit;

namespace NorroLix.Tests
{
    /// <summary>IBasicDashboardStart is provided by SOLTENOR.Plugin.Dashboard.FourPanel and by SOLTENOR.Plugin.RalvaRix, loaded in that order.</summary>
    public class ContractResolutionTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the app is made sure to be running before
        /// each one.
        /// </summary>
        public ContractResolutionTests() => RunningApp.Ensure();

        [Fact]
        public void ResolveFirstGivesTheFirstLoadedPluginsProvider()
        {
            Assert.IsType<PanelDashboardStart>(Soltenor.ResolveFirst<IBasicDashboardStart>());
        }

        [Fact]
        public void ResolveAllGivesEveryProviderInRegistrationOrder()
        {
            var all = Soltenor.ResolveAll<IBasicDashboardStart>().ToList();

            Assert.Collection(all,
                first => Assert.IsType<PanelDashboardStart>(first),
                second => Assert.IsType<RalvaRixController>(second));
        }

        [Fact]
        public void TryResolveFirstOfAnUnprovidedContractIsFalseWithNull()
        {
            // TryResolveFirst reports a missing provider with false and a null out value instead
            // of throwing.
            Assert.False(Soltenor.TryResolveFirst(out IScheduledTests scheduledTests));
            Assert.Null(scheduledTests);
            Assert.False(Soltenor.CanResolve<IScheduledTests>());
        }

        [Fact]
        public void EachProviderClassIsBuiltOnceAcrossCallsAndContracts()
        {
            var controller = Soltenor.ResolveAll<IBasicDashboardStart>().OfType<RalvaRixController>().Single();

            Assert.Same(Soltenor.ResolveFirst<IBasicDashboardStart>(), Soltenor.ResolveFirst<IBasicDashboardStart>());
            // One object serves every contract its class provides, so the controller from
            // ResolveAll is also what ResolveFirst returns for its other contracts.
            Assert.Same(controller, Soltenor.ResolveAll<IBasicDashboardStart>().Last());
            Assert.Same(controller, Soltenor.ResolveFirst<IRalvaRixController>());
            Assert.Same(controller, Soltenor.ResolveFirst<IThirdPartyEntryPoint>());
        }
    }
}
