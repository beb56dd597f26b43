/*
 * Covers the app's remaining jobs through the UI and the registry: links handed to the device,
 * settings persistence, and launches by another app in a wrapper session with the answer sent
 * back. It also covers notifications and alarms while the app is in the background, and the
 * device's position. CallingApp plays the other app: it records the intent it is started with and
 * closes unless told to stay. Dashboard signs in and reaches the home page from whatever screen
 * shows. The helpers below launch the app, end a wrapper session or log out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using SOLTENOR.Plugin.RalvaRix;
using SettingsHandler = SOLTENOR.Plugin.SettingsHandler.SettingsHandler;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.Base.Droid;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Essentials;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace NorroLix.Tests
{
    /// <summary>
    /// The dashboard's and menu pages' actions, the third-party (wrapper) entry, notifications and alarms,
    /// and the geolocation of a result.
    /// </summary>
    public class OtherJobsTests
    {
        /// <summary>
        /// Dashboard looks for this greeting together with the New test button to know it has
        /// reached home.
        /// </summary>
        private const string WelcomeText = "Welcome";

        [Fact]
        public void TheBuyPanelAndTheContactPageHandTheirLinksToTheDevice()
        {
            Assert.Contains("Welcome Demo", Dashboard());
            RunningApp.DoUntil("tap Buy tests", "Go to the shop");
            RunningApp.Do("tap Go to the shop");
            // DeviceRequests.All records what the app asked the device to open, so no browser is
            // needed.
            Assert.Contains("browser https://norrolix.example/buy", DeviceRequests.All);

            OpenMenuItem("Contact us");
            RunningApp.DoUntil("wait 0.5", "E-mail us");
            RunningApp.Do("tap E-mail us");
            // The e-mail request only reaches the device once Open is tapped.
            RunningApp.DoUntil("wait 0.5", "Open");
            RunningApp.Do("tap Open");
            RunningApp.Do("wait 0.5");
            Assert.Contains(DeviceRequests.All, r => r.StartsWith("email to=support@norrolix.example"));

            Dashboard();
            RunningApp.DoUntil("tap About", "https://norrolix.example/");
            RunningApp.Do("tap https://norrolix.example/");
            Assert.Contains("browser https://norrolix.example/", DeviceRequests.All);
            // The test ends signed out, so the next test finds the sign-in page.
            SignOut();
        }

        [Fact]
        public void SettingsStartAtTheAppsDefaultsAndKeepAChangeUntilReset()
        {
            RunningApp.Ensure();
            var settings = Assert.IsType<SettingsHandler>(Soltenor.ResolveFirst<ISettingsHandler>());
            RunningApp.OnMainThread(() =>
            {
                // Resetting first removes any value that earlier runs left behind.
                settings.ResetToDefault();
                Assert.False(settings.TouchToFocusShown);
                settings.TouchToFocusShown = true;
                // A new handler reads the stored value, which shows the change was persisted
                // rather than only kept in this object.
                Assert.True(new SettingsHandler().TouchToFocusShown);
                settings.ResetToDefault();
                Assert.False(new SettingsHandler().TouchToFocusShown);
                return true;
            });
        }

        [Fact]
        public void AWrapperLaunchOpensTheTestFlowAndACancelGoesBackToTheCallingApp()
        {
            RunningApp.Ensure();
            // Cleared first, so only an intent from this launch counts.
            CallingApp.Received = null;
            // The callback keys name CallingApp as the app to answer.
            Launch(JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                ["WrapperCallbackPackage"] = "com.example.caller",
                ["WrapperCallbackClass"] = typeof(CallingApp).FullName,
                ["UserId"] = "caller-user"
            }));
            RunningApp.DoUntil("wait 1", "Before you start", 20);

            // NorroLix.Core's InstructionIntroPage has no back action of its own: the stage's cancel is its view model's Previous.
            RunningApp.OnMainThread(() =>
            {
                // The intro page sits on top of the Detail region's navigation page.
                var detail = (Xamarin.Forms.NavigationPage)Soltenor.Resolve<IRegionService>().ResolveRegion("Detail");
                ((InstructionIntroViewModel)detail.CurrentPage.BindingContext).Previous();
                return true;
            });
            // The answer arrives by starting CallingApp, so the test polls for up to 10 s.
            Assert.True(SpinWait.SpinUntil(() => CallingApp.Received != null, TimeSpan.FromSeconds(10)));
            var returned = JsonConvert.DeserializeObject<Dictionary<string, string>>(CallingApp.Received.GetStringExtra("json"));
            Assert.Equal(AuthenticationStatus.CancelledByUser.ToString(), returned["Status"]);
            // The wrapper session is ended so that later tests start from the sign-in page.
            EndWrapperSession();
        }

        [Fact]
        public void AnExtraThatIsNotJsonIsAnsweredUnauthorizedAndDataWithoutCallbackKeysAddressesNoApp()
        {
            RunningApp.Ensure();
            var wrapper = Soltenor.Resolve<IThirdPartyWrapperHelperService>();
            // Parsing data with callback keys first gives the refusal below an app to answer.
            // Received is cleared afterwards so that only that answer counts.
            wrapper.ParseData(JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                ["WrapperCallbackPackage"] = "com.example.caller",
                ["WrapperCallbackClass"] = typeof(CallingApp).FullName
            }));
            CallingApp.Received = null;

            Launch("not json");
            Assert.True(SpinWait.SpinUntil(() => CallingApp.Received != null, TimeSpan.FromSeconds(10)));
            var returned = JsonConvert.DeserializeObject<Dictionary<string, string>>(CallingApp.Received.GetStringExtra("json"));
            // A launch extra that is not JSON is answered with Unauthorized.
            Assert.Equal(AuthenticationStatus.Unauthorized.ToString(), returned["Status"]);

            Assert.True(wrapper.ParseData("{\"UserId\":\"caller-user\"}"));
            // Data without the callback keys still parses, but answering then throws
            // KeyNotFoundException, so no app is addressed.
            Assert.Throws<KeyNotFoundException>(() => wrapper.ReturnToThirdParty(AuthenticationStatus.CancelledByUser, new Dictionary<string, string>()));
        }

        [Fact]
        public void TheTimerInTheBackgroundNotifiesAndAScheduledAlarmFires()
        {
            var stderr = Console.Error;
            var seen = new StringWriter();
            // Standard error is captured through a synchronized writer because the app writes to
            // it while this thread reads it.
            Console.SetError(TextWriter.Synchronized(seen));
            try
            {
                RunningApp.Ensure();
                // The timer stage's view model, with a 3 s timer: its warning is due at once, its end in 3 s.
                RunningApp.OnMainThread(() =>
                {
                    Application.Current.Resources["NorroLixTimerLengthSeconds"] = 3;
                    new TimerViewModel().Init();
                    return true;
                });

                // Another app comes to the front: the app goes to the background with the timer running.
                CallingApp.Received = null;
                // Stay keeps CallingApp open in front, so the app remains in the background.
                CallingApp.Stay = true;
                Android.App.Application.Context.StartActivity(new Intent(Android.App.Application.Context, typeof(CallingApp)));
                // Two notification lines, one for the warning and one for the end, must appear
                // within 10 s.
                Assert.True(SpinWait.SpinUntil(() => Regex.Matches(seen.ToString(), "I/Notification: ").Count >= 2, TimeSpan.FromSeconds(10)));

                var fired = new ManualResetEventSlim();
                var cancelled = new ManualResetEventSlim();
                var alarms = Assert.IsType<AlarmService>(Soltenor.Resolve<IAlarmService>());
                alarms.ScheduleAlarm(TimeSpan.FromMilliseconds(100), fired.Set);
                // An alarm cancelled at once must not fire, which is checked for 300 ms after the
                // other alarm has fired.
                alarms.CancelAlarm(alarms.ScheduleAlarm(TimeSpan.FromMilliseconds(100), cancelled.Set));
                Assert.True(fired.Wait(TimeSpan.FromSeconds(5)));
                Assert.False(cancelled.Wait(TimeSpan.FromMilliseconds(300)));
            }
            finally
            {
                Console.SetError(stderr);
                // This clean-up runs even after a failed assertion: standard error and CallingApp
                // are restored, and the timer length goes back to 20 s.
                CallingApp.Stay = false;
                CallingApp.Current?.Finish();
                RunningApp.OnMainThread(() => Application.Current.Resources["NorroLixTimerLengthSeconds"] = 20);
            }
            RunningApp.Do("wait 1");
        }

        [Fact]
        public void AResultsGeolocationIsWhereTheDeviceIsNow()
        {
            RunningApp.Ensure();
            var geolocation = Soltenor.ResolveFirst<IGeolocation>();
            System.Environment.SetEnvironmentVariable("NORROLIX_LOCATION", "51.5,-0.12");
            // The position follows NORROLIX_LOCATION as latitude,longitude. Changing it and
            // reading again shows that each call takes a new reading.
            Assert.Equal(51.5, geolocation.GetGeolocationAsync().Result.Latitude);

            System.Environment.SetEnvironmentVariable("NORROLIX_LOCATION", "55.95,-3.19");
            var moved = geolocation.GetGeolocationAsync().Result;
            Assert.Equal(55.95, moved.Latitude);
            Assert.Equal(-3.19, moved.Longitude);
        }

        /// <summary>The app another app launches, as Android delivers a launch to its single-top activity.</summary>
        private static void Launch(string json)
        {
            // The launch goes to MvxNavigationActivity with the caller's data in the json extra.
            var intent = new Intent(Android.App.Application.Context, typeof(MvxNavigationActivity));
            intent.PutExtra("json", json);
            Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>The user leaves the calling app's session: the app starts afresh, ends the third-party session and asks for a sign-in.</summary>
        private static void EndWrapperSession()
        {
            RunningApp.OnMainThread(() =>
            {
                // Clearing IsWrapperSession before restarting makes the app start normally and
                // show the sign-in page.
                Soltenor.Resolve<IThirdPartyWrapperHelperService>().IsWrapperSession = false;
                Mvx.Resolve<IMvxAppStart>().Start();
                return true;
            });
            RunningApp.DoUntil("wait 1", "[ Log in ]");
        }

        /// <summary>Logs out through the menu, leaving the sign-in page as the app starts.</summary>
        private static void SignOut()
        {
            // Two taps are needed: the menu's Log out, then the dialog's.
            RunningApp.DoUntil("tap Log out", "Log out?");
            RunningApp.DoUntil("tap Log out", "[ Log in ]");
        }

        private static void OpenMenuItem(string title)
        {
            RunningApp.Do("tap " + title);
        }

        /// <summary>Signs in when the sign-in page shows, accepts the EULA, and comes back to the dashboard.</summary>
        private static string Dashboard()
        {
            var page = RunningApp.Do("wait 0.5");
            if (page.Contains("[ Log in ]"))
            {
                RunningApp.Do("type Username demo");
                RunningApp.Do("type Password demo123");
                page = RunningApp.Do("tap Log in");
            }
            // Takes up to 30 steps to reach home: accept the agreement if it shows, tap Home when
            // the menu offers it, and otherwise wait.
            for (var i = 0; i < 30 && !(page.Contains(WelcomeText) && page.Contains("[ New test ]")); i++)
            {
                if (page.Contains("[ Accept ]"))
                {
                    page = RunningApp.Do("tap Accept");
                }
                else if (page.Contains("- Home"))
                {
                    page = RunningApp.Do("tap Home");
                }
                else
                {
                    page = RunningApp.Do("wait 1");
                }
            }
            Assert.Contains(WelcomeText, page);
            return page;
        }
    }

    /// <summary>The app that launched NorroLix in a wrapper session: it keeps the intent it is opened with and closes.</summary>
    public class CallingApp : Activity
    {
        /// <summary>
        /// These fields are volatile because CallingApp sets them on the UI thread while the test
        /// thread polls them.
        /// </summary>
        public static volatile Intent Received;
        public static volatile bool Stay;
        public static volatile CallingApp Current;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Received = Intent;
            Current = this;
            // Without Stay, the activity finishes at once and hands the screen back.
            if (!Stay)
            {
                Finish();
            }
        }
    }
}
