/*
 * Checks the app's start state and its key storage against the shared running app. One test
 * restarts the app and checks the shell and menu page types. The other writes a random value
 * through the key store and searches the files in the shared_prefs folder under the NORROLIX_DATA
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using SOLTENOR.Plugin.BaseUI.MasterDetail;
using SOLTENOR.PluginFramework;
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
            var page = RunningApp.Restart();

            var shell = RunningApp.OnMainThread(() => Application.Current.MainPage);
            var basePage = Assert.IsType<BasePage>(shell);
            Assert.IsType<NorroLix.Core.MenuPage>(RunningApp.OnMainThread(() => basePage.Master));
            Assert.True(page.Contains("[ Log in ]") || page.Contains("Welcome"), page);
        }

        [Fact]
        public void TheKeyStoreKeepsAValueEncryptedAndReadsItBack()
        {
            RunningApp.Ensure();
            var keyStore = Soltenor.ResolveFirst<IKeyStore>();
            var secret = "secret-" + Guid.NewGuid().ToString("N");

            keyStore.SetKey("StartTestsKey", secret);

            Assert.Equal(secret, keyStore.GetKey("StartTestsKey"));
            var stored = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("NORROLIX_DATA"), "shared_prefs")).Select(File.ReadAllText);
            Assert.Contains(stored, text => text.Contains("StartTestsKey"));
            // The key's name is found in the files but its value is not, so the value is not
            // stored as plain text.
            Assert.DoesNotContain(stored, text => text.Contains(secret));
        }
    }
}
