/*
 * Drives sign-in, log-out, the licence agreement, the account page, session renewal and the
 * version check through RunningApp's text commands, asserting on the screen text it returns. Most
 * tests begin with SignOut, which restarts the app and logs out if needed, so those tests start on
 * the sign-in page. Other tests sign in first through RunningApp.SignIn. Values the tests set or
 * read in the key store, local storage or the compatibility object are reached on the main thread
 * through RunningApp.OnMainThread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xunit;

namespace NorroLix.Tests
{
    /// <summary>Sign in, log out, EULA, my account and app compatibility against the test run's server.</summary>
    public class AccountTests
    {
        [Fact]
        public void SignInRemembersTheUsernameAndLogOutConfirmsAndReturnsToSignIn()
        {
            SignOut();
            // The first switch on the sign-in page is turned on before signing in, and the test
            // expects the username to still be filled in after the log-out below.
            RunningApp.OnMainThread(() => SignInSwitch().IsToggled = true);
            SignIn();
            Assert.Contains("Welcome Demo", RunningApp.Screen);

            // The first tap only opens the confirmation. The second tap, on the dialog's Log out,
            // is the one that logs out.
            Assert.Contains("Log out?", RunningApp.Do("tap Log out"));
            var page = RunningApp.DoUntil("tap Log out", "[ Log in ]");
            Assert.Contains("Username: [demo]", page);
            // Valid yields a SessionStatus rather than a bool, so a logged-out session reads
            // InactiveSession.
            Assert.Equal(SessionStatus.InactiveSession, RunningApp.OnMainThread(() => Soltenor.ResolveFirst<IAuthentication>().CurrentSession.Valid));
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            SignOut();
            RunningApp.Do("type Username demo");
            RunningApp.Do("type Password wrong");
            // Wrong credentials bring up an alert, and dismissing it must leave the sign-in page
            // in place.
            RunningApp.DoUntil("tap Log in", "The username or password is not correct.");
            Assert.Contains("[ Log in ]", RunningApp.Do("tap OK"));
        }

        [Fact]
        public void AnEmptyFieldIsRefused()
        {
            SignOut();
            RunningApp.Do("type Username demo");
            // An empty password gets its own message, not the wrong-credentials one.
            RunningApp.Do("type Password ");
            RunningApp.DoUntil("tap Log in", "Please enter your username and password.");
            Assert.Contains("[ Log in ]", RunningApp.Do("tap OK"));
        }

        [Fact]
        public void TheEulaIsShownUntilAcceptedAndDeclineShowsTheDisagreePage()
        {
            SignOut();
            // An empty acceptance date makes the agreement show at the next sign-in. OnMainThread
            // needs a result, so the lambda returns 0.
            RunningApp.OnMainThread(() => { Soltenor.ResolveFirst<IKeyStore>().SetAlternativeBehaviour("lastAcceptedEula", string.Empty); return 0; });
            RunningApp.Do("type Username demo");
            RunningApp.Do("type Password demo123");
            // The agreement in the device's language, loaded from the server's document address.
            Assert.Contains("End User Licence Agreement", RunningApp.DoUntil("tap Log in", "[ Accept ]"));

            var page = RunningApp.Do("tap Decline");
            Assert.Contains("You need to accept the licence agreement to use NorroLix.", page);
            RunningApp.DoUntil("tap Read the agreement again", "Welcome Demo");
            // The disagree page's acceptance is stored where the next check reads it.
            var stored = RunningApp.OnMainThread(() => Soltenor.ResolveFirst<IKeyStore>().GetAlternativeBehaviour("lastAcceptedEula"));
            // Only the format is checked: whatever the disagree page stored must parse as a date.
            Assert.True(DateTime.TryParse(stored, out _));
        }

        [Fact]
        public void AcceptingStoresTheServersVersionAndLegalShowsTheEula()
        {
            SignOut();
            // An acceptance older than the server's agreement version makes the agreement show
            // again, and SignIn accepts it.
            RunningApp.OnMainThread(() => { Soltenor.ResolveFirst<IKeyStore>().SetAlternativeBehaviour("lastAcceptedEula", "2019-01-01T00:00:00"); return 0; });
            SignIn();
            // After accepting, the stored value is the server's version, not the moment of
            // acceptance.
            Assert.Equal("2020-01-01T00:00:00", RunningApp.OnMainThread(() => Soltenor.ResolveFirst<IKeyStore>().GetAlternativeBehaviour("lastAcceptedEula")));

            RunningApp.DoUntil("tap Legal", "== Licence agreement ==");
            var html = RunningApp.OnMainThread(() =>
            {
                // The Legal page is the flyout's detail, possibly wrapped in a NavigationPage. Its
                // single WebView holds the agreement as inline HTML, and a source that is not HTML
                // gives null, which fails the check below.
                var detail = ((FlyoutPage)Application.Current.MainPage).Detail;
                var page = (detail as NavigationPage)?.CurrentPage ?? detail;
                return (((ContentPage)page).Descendants().OfType<WebView>().Single().Source as HtmlWebViewSource)?.Html;
            });
            Assert.Contains("licence", html, StringComparison.OrdinalIgnoreCase);
            RunningApp.Do("tap Home");
        }

        [Fact]
        public void MyAccountShowsTheSignedInUsersProfile()
        {
            SignIn();
            var page = RunningApp.DoUntil("tap My account", "Given name");
            // Searching only after "Given name" keeps the Welcome Demo greeting from satisfying
            // the check. DoUntil above has waited for that label, so IndexOf finds it.
            Assert.Contains("Demo", page.Substring(page.IndexOf("Given name", StringComparison.Ordinal)));
            RunningApp.Do("tap Home");
        }

        [Fact]
        public void SignInDownloadsTheUserTypeItsVersionStatusAndSites()
        {
            SignOut();
            var locations = RunningApp.OnMainThread(() => Soltenor.ResolveFirst<IGenericLocalStorage<BaseLocation>>());
            // Emptying the locations first means the single Main site row counted below can only
            // come from the sign-in's download.
            locations.DeleteAllRecordsAsync().GetAwaiter().GetResult();
            SignIn();

            var manager = RunningApp.OnMainThread(() => Soltenor.ResolveFirst<IUserTypeManager>());
            Assert.Equal(UserType.OPERATOR, manager.UserType);
            Assert.Equal(AuthenticationStatus.APP_VERSION_OK, RunningApp.OnMainThread(() => manager.AppVersionStatus));
            var sites = locations.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM BaseLocation WHERE Name = ?", "Main site").GetAwaiter().GetResult();
            Assert.Equal(1, sites);
        }

        [Fact]
        public void ALapsedSessionIsRenewedWithItsRefreshToken()
        {
            SignIn();
            var (before, after) = RunningApp.OnMainThread(() =>
            {
                var authentication = Soltenor.ResolveFirst<IAuthentication>();
                // Moving the expiry one second into the past makes the session lapse without
                // waiting for it.
                authentication.CurrentSession.ExpiryDate = DateTime.Now.AddSeconds(-1);
                var lapsed = authentication.CurrentSession.Valid;
                // The refresh task is started on the main thread but only waited on after
                // OnMainThread has returned.
                return (lapsed, authentication.RefreshAuthentication());
            });
            Assert.Equal(SessionStatus.LAPSED, before);
            var renewed = after.GetAwaiter().GetResult();
            Assert.Equal(AuthenticationStatus.Success, renewed.Status);
            Assert.True(renewed.ReturnedSessionData.ExpiryDate > DateTime.Now);
        }

        [Fact]
        public void ABuildBelowTheServersMinimumIsNotSupported()
        {
            SignIn();
            var status = RunningApp.OnMainThread(() =>
            {
                var compatibility = Soltenor.ResolveFirst<IAppCompatibility>();
                ((dynamic)compatibility).CurrentBuild = 0;
                var versionControl = Soltenor.Resolve<IVersionControlService>();
                // ContinueWith turns the initialisation into a task of the support status, which
                // is waited on outside the main-thread call.
                return versionControl.Initialise().ContinueWith(_ => versionControl.IsVersionSupported());
            }).GetAwaiter().GetResult();
            var minimum = RunningApp.OnMainThread(() => Soltenor.ResolveFirst<IAppCompatibility>().MinimumBuild);
            // The build is put back to 1 before asserting, so a failing assertion does not leave
            // later tests with build 0.
            RunningApp.OnMainThread(() => ((dynamic)Soltenor.ResolveFirst<IAppCompatibility>()).CurrentBuild = 1);
            Assert.Equal(1, minimum);
            Assert.Equal(AuthenticationStatus.VersionNotSupported, status);
        }

        private static Switch SignInSwitch()
        {
            // The sign-in page is the topmost modal page.
            var login = Application.Current.MainPage.Navigation.ModalStack.Last();
            return ((ContentPage)login).Descendants().OfType<Switch>().First();
        }

        /// <summary>Signs in as demo through the sign-in page (accepting the EULA if it shows) and goes home.</summary>
        private static void SignIn()
        {
            RunningApp.SignIn();
        }

        /// <summary>Logs out through the menu when signed in.</summary>
        private static void SignOut()
        {
            // Restarting gives a known starting screen. If that screen is not the sign-in page,
            // the menu's Log out and then the dialog's Log out are tapped.
            RunningApp.Restart();
            if (!RunningApp.Screen.Contains("[ Log in ]"))
            {
                RunningApp.Do("tap Log out");
                RunningApp.DoUntil("tap Log out", "[ Log in ]");
            }
        }
    }
}
