using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ActivityHost = Android.App.ActivityHost;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xunit;

// One app and one server serve every test, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorroLix.Tests
{
    /// <summary>
    /// The program as the README starts it, once per test run: the server stand-in on the port that
    /// the app's API-Base setting names (so one started from the README is stopped first), and the app
    /// launched from its launcher activity on a main thread of its own, shown on the text screen. Tests
    /// type the text screen's commands and read the page it prints after each.
    /// </summary>
    public static class RunningApp
    {
        private static readonly Lazy<Session> Started = new Lazy<Session>(Start, LazyThreadSafetyMode.ExecutionAndPublication);

        public static string ServerUrl => Started.Value.ServerUrl;

        public static void Ensure() => _ = Started.Value;

        /// <summary>The page printed last.</summary>
        public static string Screen => Started.Value.Output.LastPage;

        /// <summary>Types one command and returns the page printed after it.</summary>
        public static string Do(string command)
        {
            var session = Started.Value;
            var printed = session.Output.Pages;
            session.Input.Add(command);
            if (!SpinWait.SpinUntil(() => session.Output.Pages > printed, TimeSpan.FromSeconds(60)))
                throw new TimeoutException("No page after \"" + command + "\"");
            return session.Output.LastPage;
        }

        /// <summary>Types commands until the page shows the text (waiting a second between tries).</summary>
        public static string DoUntil(string command, string expected, int tries = 15)
        {
            var page = Do(command);
            for (var i = 0; i < tries && !page.Contains(expected); i++)
                page = Do("wait 1");
            Assert.True(page.Contains(expected), "\"" + expected + "\" is not on the page:\n" + page);
            return page;
        }

        /// <summary>
        /// Brings the app back to its start as its own restart does (AppStartUp), with no timer
        /// running and no dialog open.
        /// </summary>
        public static string Restart()
        {
            OnMainThread(() =>
            {
                Soltenor.ResolveFirst<SOLTENOR.PluginFramework.BaseContracts.ITimer>().ClearTimers();
                new AppStartUp().AppStart();
                return true;
            });
            var page = Do("wait 1");
            for (var i = 0; i < 5 && page.Contains("+---"); i++)
                page = Do("back");
            return page;
        }

        /// <summary>Signs in as the server's user where the sign-in page shows, accepting the EULA if asked.</summary>
        public static string SignIn()
        {
            var page = Do("wait 0.1");
            if (page.Contains("[ Log in ]"))
            {
                Do("type Username demo");
                Do("type Password demo123");
                page = Do("tap Log in");
                for (var i = 0; i < 15 && !page.Contains("[ Accept ]") && !page.Contains("Welcome Demo"); i++)
                    page = Do("wait 1");
                // The EULA check runs after the dashboard shows.
                for (var i = 0; i < 2 && !page.Contains("[ Accept ]"); i++)
                    page = Do("wait 1");
                if (page.Contains("[ Accept ]"))
                    page = DoUntil("tap Accept", "Welcome Demo");
            }
            return page;
        }

        /// <summary>Runs the function on the app's main thread and returns its result.</summary>
        public static T OnMainThread<T>(Func<T> function)
        {
            _ = Started.Value;
            var done = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        private static Session Start()
        {
            var data = Path.Combine(Path.GetTempPath(), "norrolix-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("NORROLIX_DATA", data);

            // The app calls its server from its first start on (the checks on entering the foreground).
            string xaml;
            using (var reader = new StreamReader(typeof(NorroLix.Core.FormsApp).Assembly.GetManifestResourceStream("NorroLix.Core.src.NorroLix.Core.FormsApp.xaml")))
                xaml = reader.ReadToEnd();
            var apiBase = new Uri(Regex.Match(xaml, "x:Key=\"API-Base\">([^<]+)<").Groups[1].Value);
            var server = NorroLix.Server.Program.Create(new[] { "--port", apiBase.Port.ToString(), "--processing-seconds", "1" });
            try
            {
                server.StartAsync().Wait();
            }
            catch (AggregateException e) when (e.InnerException is IOException)
            {
                throw new InvalidOperationException("Port " + apiBase.Port + " of the app's API-Base is in use: stop the server started from the README first.", e);
            }
            var session = new Session { ServerUrl = apiBase.ToString() };

            var thread = new Thread(() =>
            {
                HeadlessPlatform.Install();
                ActivityHost.MainThread = Device.BeginInvokeOnMainThread;
                TextScreen.BackPressed = () => ActivityHost.Current?.OnBackPressed();
                Device.BeginInvokeOnMainThread(() => ActivityHost.Launch(typeof(NorroLix.Droid.Setup).Assembly));
                TextScreen.Run(session.Input, session.Output);
            });
            thread.IsBackground = true;
            thread.Start();
            SpinWait.SpinUntil(() => session.Output.Pages > 0, TimeSpan.FromSeconds(60));
            return session;
        }

        private class Session
        {
            public string ServerUrl;
            public readonly LineInput Input = new LineInput();
            public readonly PageOutput Output = new PageOutput();
        }

        /// <summary>What the user types, a line at a time.</summary>
        private class LineInput : TextReader
        {
            private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();

            public void Add(string line) => _lines.Add(line);

            public override string ReadLine() => _lines.Take();
        }

        /// <summary>What the screen prints; each flush ends a page.</summary>
        private class PageOutput : TextWriter
        {
            private readonly StringBuilder _current = new StringBuilder();
            private volatile string _last = string.Empty;
            private int _pages;

            public override Encoding Encoding => Encoding.UTF8;

            public int Pages => Volatile.Read(ref _pages);

            public string LastPage => _last;

            public override void Write(char value) => _current.Append(value);

            public override void Flush()
            {
                _last = _current.ToString();
                _current.Clear();
                Interlocked.Increment(ref _pages);
            }
        }
    }
}
