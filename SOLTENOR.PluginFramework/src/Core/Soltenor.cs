using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// The framework's registry. Singletons and plug-in contracts live in one container, the one
    /// that MvvmCross resolves from, so Mvx.Resolve and Soltenor.Resolve see the same registrations.
    /// </summary>
    public static class Soltenor
    {
        private static SOLTENORPluginContainer Container => SOLTENORPluginContainer.Initialize(null);

        /// <summary>Throws when nothing is registered under T.</summary>
        public static T Resolve<T>() => (T)Container.Resolve(typeof(T));

        /// <summary>The first registered provider of the contract, else its singleton; throws when
        /// there is neither.</summary>
        public static T ResolveFirst<T>()
        {
            if (TryResolveFirst(out T provider))
                return provider;
            throw new InvalidOperationException("Nothing provides " + typeof(T).FullName);
        }

        public static IEnumerable<T> ResolveAll<T>() => Container.ResolveAllProviders(typeof(T)).Cast<T>().ToList();

        public static bool TryResolveFirst<T>(out T provider)
        {
            var found = Container.ResolveAllProviders(typeof(T)).FirstOrDefault();
            provider = found == null ? default(T) : (T)found;
            return found != null;
        }

        public static bool CanResolve<T>() => Container.ResolveAllProviders(typeof(T)).Any();

        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor)
            => Container.RegisterSingleton(typeof(TInterface), () => constructor());

        /// <summary>Replaces any earlier registration of the contract with this instance.</summary>
        public static void RegisterSingleton<TInterface>(TInterface instance)
            => Container.RegisterSingleton(typeof(TInterface), (object)instance);

        public static void ConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface
            => Container.RegisterSingleton(typeof(TInterface), Container.IoCConstruct(typeof(TType)));

        /// <summary>
        /// Builds the plug-in (its base constructor checks the assembly key) and registers, for each
        /// contract its [SOLTENORCodeContractProvider] names, every concrete class of the plug-in's
        /// assembly that implements it.
        /// </summary>
        public static void RegisterSOLTENORPlugin<TPlugin>() where TPlugin : SOLTENORPluginBase, new()
            => Container.RegisterPlugin(new TPlugin());
    }
}
