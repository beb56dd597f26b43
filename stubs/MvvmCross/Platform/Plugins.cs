// Stand-in for MvvmCross 5 (not served by any registry here): plug-ins, their manager and the
// bootstrap actions that load them, plus the small platform types this repo names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    public interface IMvxPluginManager
    {
        void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader;
        bool IsPluginLoaded<TLoader>() where TLoader : IMvxPluginLoader;
    }

    /// <summary>Loads a plug-in through its loader's static Instance field, once.</summary>
    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly HashSet<Type> _loaded = new HashSet<Type>();

        public void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader
        {
            lock (_loaded)
            {
                if (!_loaded.Add(typeof(TLoader)))
                    return;
            }
            var field = typeof(TLoader).GetField("Instance", BindingFlags.Public | BindingFlags.Static);
            if (field == null)
                throw new InvalidOperationException("Plugin loader " + typeof(TLoader).FullName + " has no static Instance field");
            ((IMvxPluginLoader)field.GetValue(null)).EnsureLoaded();
        }

        public bool IsPluginLoaded<TLoader>() where TLoader : IMvxPluginLoader
        {
            lock (_loaded)
                return _loaded.Contains(typeof(TLoader));
        }
    }

    public class MvxPluginBootstrapAction<TLoader> : MvvmCross.Platform.Platform.IMvxBootstrapAction
        where TLoader : IMvxPluginLoader
    {
        /// <summary>Loads the plug-in once the setup registers the plug-in manager (at once if it already has).</summary>
        public virtual void Run()
        {
            Mvx.CallbackWhenRegistered<IMvxPluginManager>(() => Mvx.Resolve<IMvxPluginManager>().EnsurePluginLoaded<TLoader>());
        }
    }
}

namespace MvvmCross.Platform.Platform
{
    public interface IMvxBootstrapAction
    {
        void Run();
    }

    public interface IMvxTrace
    {
        void Trace(string tag, string message);
    }

    /// <summary>Runs every IMvxBootstrapAction class of the assembly, in the order of their names.</summary>
    public class MvxBootstrapRunner
    {
        public virtual void Run(System.Reflection.Assembly assembly)
        {
            // By full name, so that the order does not hang on the order the build lists the files in.
            foreach (var type in assembly.GetTypes().OrderBy(t => t.FullName, StringComparer.Ordinal))
            {
                if (type.IsAbstract || type.IsInterface || !typeof(IMvxBootstrapAction).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
            }
        }
    }
}

namespace MvvmCross.Platform.Logging
{
    public enum MvxLogProviderType
    {
        Console,
        None
    }
}

namespace MvvmCross.Platform.Core
{
    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value) => Value = value;
        public T Value { get; }
    }

    public interface IMvxDisposeSource
    {
        event EventHandler DisposeCalled;
    }

    public static class MvxDelegateExtensions
    {
        public static void Raise(this EventHandler eventHandler, object sender) => eventHandler?.Invoke(sender, EventArgs.Empty);
        public static void Raise<T>(this EventHandler<MvxValueEventArgs<T>> eventHandler, object sender, T value)
            => eventHandler?.Invoke(sender, new MvxValueEventArgs<T>(value));
    }
}

namespace MvvmCross.Platform.Exceptions { internal static class NamespaceMarker { } }
namespace MvvmCross.Core.Platform { internal static class NamespaceMarker { } }
namespace MvvmCross.Core { internal static class NamespaceMarker { } }
