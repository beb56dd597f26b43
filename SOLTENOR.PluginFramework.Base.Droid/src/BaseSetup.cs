/*
 * Android platform setup that apps subclass, supplying the MvvmCross application and one
 * third-party platform service. The constructor installs a certificate check, and the IoC steps
 * build the container first. InitializeFirstChance then registers the shared platform services,
 * including the subclass's service, and hooks a logger into unhandled exceptions.
 * CreateViewPresenter makes the Xamarin.Forms presenter and also registers it as the page
 * navigation host, so later code can resolve that same instance.
 */
using System;
using Android.Content;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Logging;
using MvvmCross.Platform.Platform;
using SOLTENOR.PluginFramework.BaseContracts;


namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// Platform setup shared by apps. Subclasses supply CreateApp and the app's own third-party
    /// platform service.
    /// </summary>
    public abstract class BaseSetup : MvxAndroidSetup
    {
        public BaseSetup(Context applicationContext) : base(applicationContext)
        {
            // Adds a handler to the process-wide ServicePointManager that accepts a server
            // certificate only when no SSL policy errors are reported for it.
            System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                    (o, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Subclasses return the MvvmCross application object for this platform.
        /// </summary>
        protected abstract override IMvxApplication CreateApp();

        /// <summary>
        /// Subclasses return the app's own implementation, which InitializeFirstChance registers as
        /// a factory for IThirdPartyPlatformService.
        /// </summary>
        protected abstract IThirdPartyPlatformService CreateThirdPartyPlatformService();

        protected override IMvxTrace CreateDebugTrace()
        {
            return new MvvmCross.Droid.Platform.MvxDebugTrace();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxFormsDroidViewPresenter(GetViewAssemblies());
            // Registers the presenter instance itself, so resolving IMvxPageNavigationHost gives
            // the object MvvmCross uses for presentation.
            Mvx.RegisterSingleton<IMvxPageNavigationHost>(presenter);
            return presenter;
        }

        protected override IMvxIoCProvider CreateIocProvider()
        {
            // The provider comes from the plugin container, initialized with the options MvvmCross
            // would otherwise use for its own container.
            return SOLTENORPluginContainer.Initialize(CreateIocOptions());
        }

        protected override void InitializeIoC()
        {
            // Replaces the base implementation without calling it, so the Mvx registry holds the
            // plugin container's provider.
            Mvx.RegisterSingleton<IMvxIoCProvider>(CreateIocProvider());
        }

        protected override void InitializeFirstChance()
        {
            // The base first-chance steps run before any service registration here.
            base.InitializeFirstChance();

            // Each registration hands the container a factory for its interface rather than a
            // ready-made instance.
            Soltenor.RegisterSingleton<IAssemblyService>(() => { return new AssemblyService(); });
            Soltenor.RegisterSingleton<SOLTENOR.Plugin.Messenger.INDXMessenger>(() => { return new SOLTENOR.Plugin.Messenger.SOLTENORMessengerHub(); });
            Soltenor.RegisterSingleton<ILoggerService>(() => { return new LoggerService(); });
            Soltenor.RegisterSingleton<IDocumentsPathSourceService>(() => { return new DocumentsPathSourceAndroid(); });
            Soltenor.RegisterSingleton<IFileService>(() => { return new FileService(); });
            Soltenor.RegisterSingleton<IPermissionsService>(() => { return new PermissionsService(); });
            Soltenor.RegisterSingleton<INotificationService>(() => { return new NotificationService(); });
            Soltenor.RegisterSingleton<ICryptoToolsService>(() => { return new CryptoTools(); });
            Soltenor.RegisterSingleton<ILicenseItemService>(() => { return new LicenseItemService(); });
            Soltenor.RegisterSingleton<IDeviceEssentialsService>(() => { return new DeviceEssentialsService(); });
            Soltenor.RegisterSingleton<IAlarmService>(() => { return new AlarmService(); });
            Soltenor.RegisterSingleton<IMediaService>(() => { return new MediaService(); });
            Soltenor.RegisterSingleton<IVersionControlService>(() => { return new VersionControlService(); });
            Soltenor.RegisterSingleton<ISupportedDevicesService>(() => { return new SupportedDevicesService(); });
            Soltenor.RegisterSingleton<IThirdPartyWrapperHelperService>(() => { return new ThirdPartyWrapperHelperService(); });

            // The subclass hook runs inside the factory, not during setup itself.
            Soltenor.RegisterSingleton<IThirdPartyPlatformService>(() => { return CreateThirdPartyPlatformService(); });

            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                // ex is null when the thrown object is not an Exception.
                Exception ex = e.ExceptionObject as Exception;
                // The logger is resolved when the exception happens, so it is the ILoggerService
                // registered above.
                Soltenor.Resolve<ILoggerService>().LogUnhandledException(ex);
            };
        }

        protected override MvxLogProviderType GetDefaultLogProviderType()
        {
            // MvvmCross logging goes to the console.
            return MvxLogProviderType.Console;
        }
    }
}
