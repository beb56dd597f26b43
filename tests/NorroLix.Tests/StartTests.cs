using SOLTENOR.Plugin.BaseUI.MasterDetail;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xunit;

namespace NorroLix.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheLauncherReachesTheShellWithTheMenuAndTheSignInPage()
        {
            var page = RunningApp.Screen;

            var shell = RunningApp.OnMainThread(() => Application.Current.MainPage);
            var basePage = Assert.IsType<BasePage>(shell);
            Assert.IsType<NorroLix.Core.MenuPage>(RunningApp.OnMainThread(() => basePage.Master));
            Assert.Contains("[ Log in ]", page);
        }
    }
}
