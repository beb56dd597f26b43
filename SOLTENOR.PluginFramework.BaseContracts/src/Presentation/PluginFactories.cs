using System;
using System.Linq;
using System.Reflection;

namespace SOLTENOR.PluginFramework
{
    public interface IPluginFactory<T>
    {
        T Create();
    }

    public interface IPluginFactoryGeneric
    {
        T Create<T>(string name);

        T CreateByNameOrDefault<T>(string name);
    }

    /// <summary>
    /// Picks one of the registered providers of a contract by name. The providers are the shared
    /// instances the framework registered, so each call for the same class gives the same object.
    /// A name matches a provider's full or short class name, or the name of a plug-in class in the
    /// provider's assembly.
    /// </summary>
    public class GenericFactory : IPluginFactoryGeneric
    {
        /// <summary>Throws when no provider of T has the name.</summary>
        public T Create<T>(string name)
        {
            if (TryFind(name, out T provider))
                return provider;
            throw new InvalidOperationException("No provider of " + typeof(T).FullName + " is named " + name);
        }

        /// <summary>Falls back to the first registered provider (default when there is none).</summary>
        public T CreateByNameOrDefault<T>(string name)
        {
            if (TryFind(name, out T provider))
                return provider;
            return Soltenor.ResolveAll<T>().FirstOrDefault();
        }

        private static bool TryFind<T>(string name, out T provider)
        {
            var providers = Soltenor.ResolveAll<T>().Cast<object>().ToList();
            var found = providers.FirstOrDefault(p => IsNamed(p.GetType(), name))
                ?? providers.FirstOrDefault(p => p.GetType().GetTypeInfo().Assembly.GetTypes()
                    .Any(t => typeof(SOLTENORPluginBase).IsAssignableFrom(t) && IsNamed(t, name)));
            provider = found == null ? default(T) : (T)found;
            return found != null;
        }

        private static bool IsNamed(Type type, string name) => type.FullName == name || type.Name == name;
    }
}
