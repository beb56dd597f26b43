// Stand-in for MvvmCross 5 (not served by any registry here): the IoC container, the Mvx static
// registry and the CreatableTypes() registration chain, with only the members this repo calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.IoC
{
    public interface IMvxIocOptions
    {
        bool TryToDetectSingletonCircularReferences { get; }
    }

    public class MvxIocOptions : IMvxIocOptions
    {
        public bool TryToDetectSingletonCircularReferences { get; set; } = true;
    }

    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterType(Type tFrom, Type tTo);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
        void LazyConstructAndRegisterSingleton(Type tInterface, Type tType);
        void CallbackWhenRegistered<T>(Action action);
        void CallbackWhenRegistered(Type type, Action action);
    }

    /// <summary>A working container: singletons, lazy singletons, types built per resolve with
    /// constructor injection, and callbacks run when a type gets registered.</summary>
    public class MvxSimpleIoCContainer : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, List<Action>> _waiters = new Dictionary<Type, List<Action>>();
        private readonly object _lock = new object();
        /// <summary>
        /// Nothing in this stub reads Options, so circular singleton references are never detected,
        /// unlike MvvmCross, which can check for them when TryToDetectSingletonCircularReferences
        /// is on.
        /// </summary>
        protected IMvxIocOptions Options { get; }

        public MvxSimpleIoCContainer(IMvxIocOptions options)
        {
            Options = options ?? new MvxIocOptions();
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public virtual bool CanResolve(Type type)
        {
            lock (_lock)
                return _resolvers.ContainsKey(type);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (TryResolve(type, out var resolved))
                return resolved;
            throw new MvxIoCResolveException("Failed to resolve type " + type.FullName);
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var value);
            resolved = value as T;
            return found;
        }

        public virtual bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_lock)
                _resolvers.TryGetValue(type, out resolver);
            if (resolver == null)
            {
                resolved = null;
                return false;
            }
            resolved = resolver();
            return true;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>Builds the type through its public constructor with the most parameters that
        /// the container can all resolve.</summary>
        public object IoCConstruct(Type type)
        {
            // When a parameter cannot be resolved and has no default, this stub falls back to the
            // next constructor with fewer parameters, whereas MvvmCross picks the constructor with
            // the most parameters and fails if one of them cannot be resolved.
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var arguments = new object[parameters.Length];
                var ok = true;
                for (var i = 0; i < parameters.Length && ok; i++)
                {
                    if (TryResolve(parameters[i].ParameterType, out var argument))
                        arguments[i] = argument;
                    else if (parameters[i].HasDefaultValue)
                        arguments[i] = parameters[i].DefaultValue;
                    else
                        ok = false;
                }
                if (ok)
                    return constructor.Invoke(arguments);
            }
            throw new MvxIoCResolveException("Failed to construct " + type.FullName + ": no constructor whose parameters resolve");
        }

        public void RegisterType(Type tFrom, Type tTo) => Register(tFrom, () => IoCConstruct(tTo));

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => RegisterSingleton(typeof(TInterface), theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => RegisterSingleton(typeof(TInterface), () => theConstructor());

        public void RegisterSingleton(Type tInterface, object theObject) => Register(tInterface, () => theObject);

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            var lazy = new Lazy<object>(theConstructor, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
            Register(tInterface, () => lazy.Value);
        }

        public void LazyConstructAndRegisterSingleton(Type tInterface, Type tType)
            => RegisterSingleton(tInterface, () => IoCConstruct(tType));

        public void CallbackWhenRegistered<T>(Action action) => CallbackWhenRegistered(typeof(T), action);

        public void CallbackWhenRegistered(Type type, Action action)
        {
            lock (_lock)
            {
                if (!_resolvers.ContainsKey(type))
                {
                    if (!_waiters.TryGetValue(type, out var list))
                        _waiters[type] = list = new List<Action>();
                    list.Add(action);
                    return;
                }
            }
            action();
        }

        protected void Register(Type type, Func<object> resolver)
        {
            List<Action> waiting;
            lock (_lock)
            {
                _resolvers[type] = resolver;
                if (_waiters.TryGetValue(type, out waiting))
                    _waiters.Remove(type);
            }
            waiting?.ForEach(a => a());
        }
    }

    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message) { }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
            => assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                                              && t.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Any());

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                if (!pair.ServiceTypes.Any())
                    continue;
                var implementation = pair.ImplementationType;
                var lazy = new Lazy<object>(() => Mvx.IocConstruct(implementation));
                foreach (var serviceType in pair.ServiceTypes)
                    Mvx.RegisterSingleton(serviceType, () => lazy.Value);
            }
        }

        public class ServiceTypeAndImplementationTypePair
        {
            public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
            {
                ServiceTypes = serviceTypes;
                ImplementationType = implementationType;
            }

            public List<Type> ServiceTypes { get; }
            public Type ImplementationType { get; }
        }
    }
}

namespace MvvmCross.Platform
{
    using MvvmCross.Platform.IoC;

    /// <summary>The static registry: every call goes to the IMvxIoCProvider installed by the setup.</summary>
    public static class Mvx
    {
        private static IMvxIoCProvider _provider;

        public static IMvxIoCProvider Provider
        {
            // The first use with no provider set builds a default container here, whereas
            // MvvmCross needs its setup to install the provider before any call.
            get => _provider ?? (_provider = new MvxSimpleIoCContainer(null));
            set => _provider = value;
        }

        public static bool CanResolve<T>() where T : class => Provider.CanResolve<T>();
        public static T Resolve<T>() where T : class => Provider.Resolve<T>();
        public static object Resolve(Type type) => Provider.Resolve(type);
        public static bool TryResolve<T>(out T resolved) where T : class => Provider.TryResolve(out resolved);
        public static T IocConstruct<T>() where T : class => Provider.IoCConstruct<T>();
        public static object IocConstruct(Type type) => Provider.IoCConstruct(type);

        /// <summary>Registering an IMvxIoCProvider makes it the registry that every later call uses.</summary>
        public static void RegisterSingleton<T>(T service) where T : class
        {
            if (service is IMvxIoCProvider provider && typeof(T) == typeof(IMvxIoCProvider))
                Provider = provider;
            Provider.RegisterSingleton(service);
        }

        public static void RegisterSingleton<T>(Func<T> constructor) where T : class => Provider.RegisterSingleton(constructor);
        public static void RegisterSingleton(Type type, Func<object> constructor) => Provider.RegisterSingleton(type, constructor);
        public static void RegisterType(Type from, Type to) => Provider.RegisterType(from, to);
        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Provider.LazyConstructAndRegisterSingleton(typeof(TInterface), typeof(TType));
        public static void CallbackWhenRegistered<T>(Action action) => Provider.CallbackWhenRegistered<T>(action);

        public static void Trace(string message, params object[] args) => Write("Trace", message, args);
        public static void Warning(string message, params object[] args) => Write("Warning", message, args);
        public static void Error(string message, params object[] args) => Write("Error", message, args);

        /// <summary>
        /// Messages go straight to standard error in this stub, whereas MvvmCross sends them
        /// through its registered trace or log provider.
        /// </summary>
        private static void Write(string level, string message, object[] args)
            => Console.Error.WriteLine("mvx:" + level + ": " + (args == null || args.Length == 0 ? message : string.Format(message, args)));
    }
}
