using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorroLix.Tests
{
    /// <summary>
    /// Joins the framework and the plug-ins the way the app's setup and bootstraps do, once per test run:
    /// the platform services of 046 (Android, not building) are small test versions, the app is a Forms
    /// Application holding NorroLix.Core's FormsApp.xaml resources (FormsApp's own constructor starts the
    /// whole shell), and the plug-ins load through their PluginLoaders in the bootstraps' order.
    /// </summary>
    public static class AppFixture
    {
        private static readonly Lazy<bool> Joined = new Lazy<bool>(Join, LazyThreadSafetyMode.ExecutionAndPublication);

        public static string PrivateFolder { get; } = Path.Combine(Path.GetTempPath(), "norrolix-tests-" + Guid.NewGuid().ToString("N"));

        public static void Ensure() => _ = Joined.Value;

        private static bool Join()
        {
            // Install makes its thread the UI thread; a thread of its own keeps xunit's context untouched.
            var install = new Thread(Xamarin.Forms.Platform.Android.HeadlessPlatform.Install);
            install.Start();
            install.Join();

            // BaseSetup.InitializeFirstChance
            Soltenor.RegisterSingleton<IAssemblyService>(() => new AssemblyService());
            Soltenor.RegisterSingleton<INDXMessenger>(() => new SOLTENORMessengerHub());
            Soltenor.RegisterSingleton<ILoggerService>(() => new TestLogger());
            Soltenor.RegisterSingleton<IDocumentsPathSourceService>(() => new TempFolderPaths());
            Soltenor.RegisterSingleton<INotificationService>(() => new TestNotifications());
            Soltenor.RegisterSingleton<IDeviceEssentialsService>(() => new TestDevice());
            // 021 KeyStore (Android)
            Soltenor.RegisterSingleton<IKeyStore>(() => new MemoryKeyStore());

            // FormsApp: its resources and assembly
            var app = new Application();
            app.LoadFromXaml(typeof(NorroLix.Core.FormsApp));
            Application.Current = app;
            SOLTENORApplicationCore.Application = app;
            SOLTENORApplicationCore.Assembly = typeof(NorroLix.Core.FormsApp).GetTypeInfo().Assembly;

            // 004's bootstraps, in their order
            SOLTENOR.Plugin.DeviceInformation.PluginLoader.Instance.EnsureLoaded();
            SOLTENOR.Plugin.Internationalisation.PluginLoader.Instance.EnsureLoaded();
            SOLTENOR.Plugin.Locations.PluginLoader.Instance.EnsureLoaded();
            SOLTENOR.Plugin.Dashboard.FourPanel.PluginLoader.Instance.EnsureLoaded();
            SOLTENOR.Plugin.Questionnaire.PluginLoader.Instance.EnsureLoaded();
            SOLTENOR.Plugin.RalvaRix.PluginLoader.Instance.EnsureLoaded();
            SOLTENOR.Plugin.ResourceProxy.PluginLoader.Instance.EnsureLoaded();
            SOLTENOR.Plugin.Timer.PluginLoader.Instance.EnsureLoaded();

            // App.Initialize (003): the framework's own services
            new BaseApp().Initialize();

            // FormsApp's constructor
            Soltenor.Resolve<ILanguageProvider>().LoadLanguageData();
            return true;
        }

        private class TestLogger : ILoggerService
        {
            public void Log(LogLevel level, string message) => Console.WriteLine(level + ": " + message);
            public void LogAndPrint(LogLevel level, string message) => Log(level, message);
            public void Print(string message) => Console.WriteLine(message);
            public void Print(string format, params object[] args) => Console.WriteLine(format, args);
            public void LogUnhandledException(Exception ex) => Console.WriteLine(ex);
        }

        private class TempFolderPaths : IDocumentsPathSourceService
        {
            public string GetPublicFilePath(string fileName) => InFolder("public", fileName);
            public string GetPrivateFilePath(string fileName) => InFolder("private", fileName);

            private static string InFolder(string folder, string fileName)
            {
                var path = Path.Combine(PrivateFolder, folder);
                Directory.CreateDirectory(path);
                return Path.Combine(path, fileName);
            }
        }

        private class TestNotifications : INotificationService
        {
            public Guid ScheduleNotification(string notificationTitle, string notificationMessage, TimeSpan delay) => Guid.NewGuid();
            public void CancelNotifications(IEnumerable<Guid> notifications) { }
        }

        private class TestDevice : IDeviceEssentialsService
        {
            public string DeviceID { get; } = "test-device";
            public string PackagesFileString => string.Empty;
            public DeviceRingerMode RingerStatus => DeviceRingerMode.Loud;
            public void AlertNoise() { }
            public void EmailWithAttachments(List<string> filePaths, string clientChooserText, string toAddress = null, string subject = null, string message = null) { }
        }

        private class MemoryKeyStore : IKeyStore
        {
            private readonly Dictionary<string, string> _keys = new Dictionary<string, string>();
            private readonly Dictionary<string, string> _behaviours = new Dictionary<string, string>();

            public string GetKey(string alias) => _keys[alias];
            public void SetKey(string alias, string value) => _keys[alias] = value;
            public bool HasKey(string id) => _keys.ContainsKey(id);
            public string GetAlternativeBehaviour(string id) => _behaviours.TryGetValue(id, out var value) ? value : null;
            public void SetAlternativeBehaviour(string id, string value) => _behaviours[id] = value;
        }
    }
}
