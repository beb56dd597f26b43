// Stand-in for the Android side of MvvmCross 5 (not served by any registry here): the setup that starts
// the framework in MvvmCross's order, its singleton, the splash screen and the view presenter base.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Logging;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Droid.Platform
{
    public class MvxDebugTrace : IMvxTrace
    {
        public void Trace(string tag, string message) => Android.Util.Log.Debug(tag, message);
    }

    /// <summary>
    /// Runs MvvmCross's start in its order. Primary: IoC, first chance, debug trace. Secondary: the
    /// bootstrap actions of the bootstrap-owning assemblies, the plug-in manager (which loads the
    /// plug-ins they asked for), the app and its Initialize, the view model loader, the presenter and
    /// the view dispatcher, last chance.
    /// </summary>
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        protected Context ApplicationContext { get; }

        protected abstract IMvxApplication CreateApp();

        protected virtual IMvxTrace CreateDebugTrace() => new MvxDebugTrace();

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(GetViewAssemblies());

        protected virtual IMvxIocOptions CreateIocOptions() => new MvxIocOptions();

        protected virtual IMvxIoCProvider CreateIocProvider() => new MvxSimpleIoCContainer(CreateIocOptions());

        protected virtual void InitializeIoC() => Mvx.RegisterSingleton<IMvxIoCProvider>(CreateIocProvider());

        protected virtual void InitializeFirstChance()
        {
        }

        protected virtual void InitializeLastChance()
        {
        }

        protected virtual MvxLogProviderType GetDefaultLogProviderType() => MvxLogProviderType.Console;

        protected virtual IEnumerable<Assembly> GetViewAssemblies() => new[] { GetType().GetTypeInfo().Assembly };

        protected virtual IEnumerable<Assembly> GetBootstrapOwningAssemblies() => GetViewAssemblies();

        public virtual void InitializePrimary()
        {
            InitializeIoC();
            InitializeFirstChance();
            Mvx.RegisterSingleton(CreateDebugTrace());
        }

        public virtual void InitializeSecondary()
        {
            var runner = new MvxBootstrapRunner();
            foreach (var assembly in GetBootstrapOwningAssemblies())
                runner.Run(assembly);

            Mvx.RegisterSingleton<IMvxPluginManager>(new MvxPluginManager());

            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            app.Initialize();

            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());

            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton(presenter);
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            var mainThread = Thread.CurrentThread;
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new MvxViewDispatcher(presenter,
                action => (Thread.CurrentThread == mainThread ? (a => a()) : ActivityHost.MainThread ?? (a => a()))(action)));

            InitializeLastChance();
        }
    }

    /// <summary>Finds the app's class named "Setup" and runs it once.</summary>
    public class MvxAndroidSetupSingleton
    {
        private static MvxAndroidSetupSingleton _instance;

        private MvxAndroidSetupSingleton(MvxAndroidSetup setup)
        {
            Setup = setup;
        }

        public MvxAndroidSetup Setup { get; }

        public bool IsInitialized { get; private set; }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext, Assembly appAssembly = null)
        {
            if (_instance != null)
                return _instance;
            var assemblies = new[] { appAssembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null);
            var setupType = assemblies.SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == "Setup" && !t.IsAbstract && typeof(MvxAndroidSetup).IsAssignableFrom(t))
                ?? throw new InvalidOperationException("Could not find a Setup class for application");
            _instance = new MvxAndroidSetupSingleton((MvxAndroidSetup)Activator.CreateInstance(setupType, applicationContext));
            return _instance;
        }

        public void EnsureInitialized()
        {
            if (IsInitialized)
                return;
            IsInitialized = true;
            Setup.InitializePrimary();
            Setup.InitializeSecondary();
        }
    }
}

namespace MvvmCross.Droid.Views
{
    using MvvmCross.Droid.Platform;

    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    /// <summary>The base presenter: this app's presenter (SOLTENOR.PluginFramework.Base.Droid) overrides every step, so the base has
    /// no Android views of its own to show and says so.</summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            AndroidViewAssemblies = androidViewAssemblies;
        }

        protected IEnumerable<Assembly> AndroidViewAssemblies { get; }

        public virtual void Show(MvxViewModelRequest request) => Mvx.Error("No Android view shows {0}", request.ViewModelType.Name);

        public virtual void ChangePresentation(MvxPresentationHint hint) => Mvx.Warning("Hint ignored: {0}", hint.GetType().Name);

        public virtual void Close(IMvxViewModel viewModel) => Mvx.Error("No Android view closes {0}", viewModel.GetType().Name);
    }

    /// <summary>Starts MvvmCross through the app's Setup when created, then calls
    /// InitializationComplete, which by default starts the registered IMvxAppStart.</summary>
    public abstract class MvxSplashScreenActivity : Activity
    {
        private readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (_resourceId != 0)
                SetContentView(_resourceId);
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext, GetType().GetTypeInfo().Assembly).EnsureInitialized();
            InitializationComplete();
        }

        public virtual void InitializationComplete() => Mvx.Resolve<IMvxAppStart>().Start();
    }
}
