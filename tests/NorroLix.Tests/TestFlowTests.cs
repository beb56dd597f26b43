using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace NorroLix.Tests
{
    public class TestFlowTests
    {
        private readonly ITestOutputHelper _out;

        public TestFlowTests(ITestOutputHelper output) => _out = output;

        /// <summary>
        /// The dashboard, with no dialog open. Sign-in does not reach the dashboard on this branch yet, so
        /// this opens it as the sign-in's finish does (the dashboard start, the sign-in page closed).
        /// </summary>
        private static string ToDashboard()
        {
            var page = RunningApp.Do("wait 1");
            for (var i = 0; i < 8 && !(page.Contains("[ New test ]") && !page.Contains("+---")); i++)
            {
                if (page.Contains("+---"))
                {
                    page = RunningApp.Do("back");
                    continue;
                }
                RunningApp.OnMainThread(() =>
                {
                    Soltenor.Resolve<IPluginFactoryGeneric>().Create<IBasicDashboardStart>("PanelDashboard").Start();
                    if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                        Application.Current.MainPage.Navigation.PopModalAsync();
                    return true;
                });
                page = RunningApp.Do("wait 2");
            }
            return page;
        }

        [Fact]
        public void Explore()
        {
            _out.WriteLine(ToDashboard());
            foreach (var cmd in new[] { "tap New test", "tap Start", "tap Next", "tap Next", "tap Next", "tap Next", "tap Next", "tap Next", "tap Next", "tap ready", "tap Continue", "tap Start the questions", "type txtUserAge 150", "tap OK", "type txtUserAge 34", "wait 1" })
                _out.WriteLine(cmd + "\n" + RunningApp.Do(cmd));
        }
    }
}
