using SOLTENOR.Plugin.BaseUI.MasterDetail;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xunit;

namespace NorroLix.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheLauncherReachesTheShellWithTheMenuAndTheSignInPageOrTheDashboard()
        {
            var page = RunningApp.Do("wait 0.1");

            var shell = RunningApp.OnMainThread(() => Application.Current.MainPage);
            var basePage = Assert.IsType<BasePage>(shell);
            Assert.IsType<NorroLix.Core.MenuPage>(RunningApp.OnMainThread(() => basePage.Master));
            Assert.True(page.Contains("[ Log in ]") || page.Contains("Welcome"), page);
        }
    }
}
