/*
 * Serves both MvvmCross and the Soltenor facade from one process-wide MvvmCross simple IoC
 * container, created by Initialize and installed as Mvx.Provider. RegisterPlugin scans the
 * plug-in's assembly. For each contract its attribute names, it records the concrete classes that
 * implement it. ResolveAllProviders, TryResolve and CanResolve read those lists alongside the base
 * container's registrations. Each class gets one Lazy, shared by every contract it implements.
 * InstanceLock guards creation, and the lock on _providers guards both provider dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// The IoC provider behind both Soltenor and Mvx. Besides MvvmCross's singletons it keeps, per
    /// contract, the plug-in classes that provide it, in registration order; each class is built once.
    /// </summary>
    public class SOLTENORPluginContainer : MvxSimpleIoCContainer
    {
        private static readonly object InstanceLock = new object();
        private static SOLTENORPluginContainer _instance;

        private readonly Dictionary<Type, List<Type>> _providers = new Dictionary<Type, List<Type>>();
        private readonly Dictionary<Type, Lazy<object>> _providerInstances = new Dictionary<Type, Lazy<object>>();

        private SOLTENORPluginContainer(IMvxIocOptions options) : base(options)
        {
        }

        /// <summary>Creates the container once, installs it as MvvmCross's provider and returns it;
        /// later calls return the same container.</summary>
        public static SOLTENORPluginContainer Initialize(IMvxIocOptions options)
        {
            // Options given on later calls are ignored.
            lock (InstanceLock)
            {
                if (_instance == null)
                {
                    _instance = new SOLTENORPluginContainer(options);
                    Mvx.Provider = _instance;
                }
                return _instance;
            }
        }

        public void RegisterPlugin(SOLTENORPluginBase plugin)
        {
            var pluginType = plugin.GetType();
            var attribute = pluginType.GetCustomAttribute<SOLTENORCodeContractProviderAttribute>();
            if (attribute == null)
                throw new InvalidOperationException(pluginType.FullName + " declares no SOLTENORCodeContractProvider");
            var candidates = pluginType.Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters).ToList();
            lock (_providers)
            {
                // The plug-in object is filed under its own type first. If that class also
                // implements a listed contract, the check below reuses this instance instead of
                // constructing a second one. Registering the same plug-in type again replaces this
                // entry.
                _providerInstances[pluginType] = new Lazy<object>(() => plugin);
                foreach (var contract in attribute.Provides)
                {
                    // The list is created even when no class matches, so a contract can have an
                    // empty list, which HasProviders treats as none.
                    if (!_providers.TryGetValue(contract, out var list))
                        _providers[contract] = list = new List<Type>();
                    foreach (var implementation in candidates.Where(contract.IsAssignableFrom))
                    {
                        if (list.Contains(implementation))
                            continue;
                        list.Add(implementation);
                        // A class that implements two contracts keeps its first Lazy, so both
                        // contracts resolve to one instance.
                        if (!_providerInstances.ContainsKey(implementation))
                        {
                            var type = implementation;
                            _providerInstances[type] = new Lazy<object>(() => IoCConstruct(type));
                        }
                    }
                }
            }
        }

        /// <summary>The contract's plug-in providers in registration order; where none provides it,
        /// its singleton, if one is registered.</summary>
        public IEnumerable<object> ResolveAllProviders(Type contract)
        {
            List<Lazy<object>> instances;
            lock (_providers)
            {
                instances = _providers.TryGetValue(contract, out var list)
                    ? list.Select(t => _providerInstances[t]).ToList()
                    : new List<Lazy<object>>();
            }
            // Values are forced outside the lock, so provider constructors run without holding it.
            // Lazy's default mode still builds each instance once when threads race.
            if (instances.Count > 0)
                return instances.Select(i => i.Value).ToList();
            // Calls base.TryResolve, not the override, so this fallback never loops back into the
            // provider lists.
            return base.TryResolve(contract, out var single) ? new[] { single } : new object[0];
        }

        public override bool CanResolve(Type type) => base.CanResolve(type) || HasProviders(type);

        /// <summary>A registered singleton first, else the first plug-in provider.</summary>
        public override bool TryResolve(Type type, out object resolved)
        {
            if (base.TryResolve(type, out resolved))
                return true;
            if (!HasProviders(type))
                return false;
            // HasProviders just found a non-empty list, and lists only grow, so First has an
            // element.
            resolved = ResolveAllProviders(type).First();
            return true;
        }

        private bool HasProviders(Type type)
        {
            lock (_providers)
                return _providers.TryGetValue(type, out var list) && list.Count > 0;
        }
    }
}
