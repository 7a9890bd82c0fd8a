// Replacement of MvvmCross core (not served by any registry): the IoC container, the Mvx facade
// and the AsInterfaces/RegisterAsLazySingleton chain.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform.Exceptions
{
    /// <summary>Error raised by the framework, e.g. when a type cannot be resolved.</summary>
    public class MvxException : Exception
    {
        /// <summary>Creates the exception with a message.</summary>
        public MvxException(string message) : base(message)
        {
        }

        /// <summary>Creates the exception with a message and the error that caused it.</summary>
        public MvxException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace MvvmCross.Platform.IoC
{
    /// <summary>An IoC container: registrations by service type, resolution with constructor injection.</summary>
    public interface IMvxIoCProvider
    {
        /// <summary>True when the type has a registration.</summary>
        bool CanResolve(Type type);

        /// <summary>Resolves a registered type, or returns false.</summary>
        bool TryResolve(Type type, out object resolved);

        /// <summary>Resolves a registered type; throws <see cref="MvxException"/> when it is not registered.</summary>
        object Resolve(Type type);

        /// <summary>Registers a new instance of <paramref name="implementationType"/> per resolve.</summary>
        void RegisterType(Type serviceType, Type implementationType);

        /// <summary>Registers a factory that is called at each resolve.</summary>
        void RegisterType(Type serviceType, Func<object> factory);

        /// <summary>Registers one shared instance.</summary>
        void RegisterSingleton(Type serviceType, object instance);

        /// <summary>Registers one shared instance that the factory builds at the first resolve.</summary>
        void RegisterLazySingleton(Type serviceType, Func<object> factory);

        /// <summary>Builds a type with the greediest constructor whose parameters all resolve.</summary>
        object IocConstruct(Type type);
    }

    /// <summary>Thread-safe container behind <see cref="Mvx"/>.</summary>
    public class MvxSimpleIoCContainer : IMvxIoCProvider
    {
        [ThreadStatic]
        private static HashSet<Type> _constructing;

        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        /// <inheritdoc/>
        public bool CanResolve(Type type)
        {
            lock (_lock)
            {
                return _resolvers.ContainsKey(type);
            }
        }

        /// <inheritdoc/>
        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_lock)
            {
                _resolvers.TryGetValue(type, out resolver);
            }

            // Resolvers run outside the lock so that construction may resolve other types on any thread.
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        /// <inheritdoc/>
        public object Resolve(Type type)
        {
            if (!TryResolve(type, out var resolved))
            {
                throw new MvxException($"Failed to resolve type {type.FullName}: it is not registered");
            }

            return resolved;
        }

        /// <inheritdoc/>
        public void RegisterType(Type serviceType, Type implementationType)
        {
            Register(serviceType, () => IocConstruct(implementationType));
        }

        /// <inheritdoc/>
        public void RegisterType(Type serviceType, Func<object> factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            Register(serviceType, factory);
        }

        /// <inheritdoc/>
        public void RegisterSingleton(Type serviceType, object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            Register(serviceType, () => instance);
        }

        /// <inheritdoc/>
        public void RegisterLazySingleton(Type serviceType, Func<object> factory)
        {
            Register(serviceType, CreateLazy(factory));
        }

        /// <summary>Registers one lazily built instance under several service types.</summary>
        public void RegisterLazySingleton(IEnumerable<Type> serviceTypes, Func<object> factory)
        {
            var lazy = CreateLazy(factory);
            foreach (var serviceType in serviceTypes)
            {
                Register(serviceType, lazy);
            }
        }

        /// <inheritdoc/>
        public object IocConstruct(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            var constructing = _constructing ?? (_constructing = new HashSet<Type>());
            if (!constructing.Add(type))
            {
                throw new MvxException($"Failed to construct {type.FullName}: its constructor dependencies form a cycle");
            }

            try
            {
                var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                    .OrderByDescending(c => c.GetParameters().Length);
                foreach (var constructor in constructors)
                {
                    var parameters = constructor.GetParameters();
                    if (parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                    {
                        var arguments = parameters
                            .Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue)
                            .ToArray();
                        return constructor.Invoke(arguments);
                    }
                }

                if (type.IsValueType)
                {
                    return Activator.CreateInstance(type);
                }

                throw new MvxException($"Failed to construct {type.FullName}: no public constructor has all its parameters registered");
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                throw new MvxException($"Failed to construct {type.FullName}: {exception.InnerException.Message}", exception.InnerException);
            }
            finally
            {
                constructing.Remove(type);
            }
        }

        private static Func<object> CreateLazy(Func<object> factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            // Built once under a lock; a factory that throws is retried at the next resolve.
            object instance = null;
            var gate = new object();
            return () =>
            {
                var built = System.Threading.Volatile.Read(ref instance);
                if (built != null)
                {
                    return built;
                }

                lock (gate)
                {
                    if (instance == null)
                    {
                        System.Threading.Volatile.Write(ref instance, factory());
                    }

                    return instance;
                }
            };
        }

        private void Register(Type serviceType, Func<object> resolver)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException(nameof(serviceType));
            }

            lock (_lock)
            {
                _resolvers[serviceType] = resolver;
            }
        }
    }

    /// <summary>An implementation type paired with the service types it is registered under.</summary>
    public class ServiceTypeAndImplementationTypePair
    {
        /// <summary>Creates the pair.</summary>
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        /// <summary>The type that is constructed.</summary>
        public Type ImplementationType { get; }

        /// <summary>The types it is resolved as.</summary>
        public List<Type> ServiceTypes { get; }
    }

    /// <summary>Registration helpers over collections of types.</summary>
    public static class MvxTypeExtensions
    {
        /// <summary>Pairs each type with all the interfaces it implements.</summary>
        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t)).ToList();
        }

        /// <summary>Pairs each type with those of the given interfaces it implements.</summary>
        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types, params Type[] interfaces)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(
                interfaces.Where(i => i.IsAssignableFrom(t)).ToList(), t)).ToList();
        }

        /// <summary>Registers, per pair, one instance built at the first resolve and shared by all its service types.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var implementationType = pair.ImplementationType;
                Mvx.IocProvider.RegisterLazySingleton(pair.ServiceTypes, () => Mvx.IocProvider.IocConstruct(implementationType));
            }
        }
    }
}

namespace MvvmCross.Platform
{
    /// <summary>Static entry point to the IoC container.</summary>
    public static class Mvx
    {
        private static MvxSimpleIoCContainer _iocProvider = new MvxSimpleIoCContainer();

        /// <summary>The container in use; setting a new one (e.g. between tests) drops every registration.</summary>
        public static MvxSimpleIoCContainer IocProvider
        {
            get => _iocProvider;
            set => _iocProvider = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>Resolves a registered type; throws <see cref="MvxException"/> when it is not registered.</summary>
        public static T Resolve<T>() where T : class => (T)IocProvider.Resolve(typeof(T));

        /// <summary>True when <typeparamref name="T"/> is registered.</summary>
        public static bool CanResolve<T>() where T : class => IocProvider.CanResolve(typeof(T));

        /// <summary>Resolves <typeparamref name="T"/> when it is registered.</summary>
        public static bool TryResolve<T>(out T resolved) where T : class
        {
            var found = IocProvider.TryResolve(typeof(T), out var value);
            resolved = value as T;
            return found;
        }

        /// <summary>Registers <typeparamref name="TTo"/> built anew, with constructor injection, at each resolve.</summary>
        public static void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => IocProvider.RegisterType(typeof(TFrom), typeof(TTo));

        /// <summary>Registers a factory called at each resolve.</summary>
        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => IocProvider.RegisterType(typeof(TInterface), () => constructor());

        /// <summary>Registers a shared instance.</summary>
        public static void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => IocProvider.RegisterSingleton(typeof(TInterface), theObject);

        /// <summary>Registers a shared instance built by the factory at the first resolve.</summary>
        public static void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => IocProvider.RegisterLazySingleton(typeof(TInterface), () => theConstructor());

        /// <summary>Registers one <typeparamref name="TType"/>, constructor-injected at the first resolve.</summary>
        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => IocProvider.RegisterLazySingleton(typeof(TInterface), () => IocProvider.IocConstruct(typeof(TType)));

        /// <summary>Registers one instance built by the factory at the first resolve.</summary>
        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => IocProvider.RegisterLazySingleton(typeof(TInterface), () => constructor());

        /// <summary>Builds <typeparamref name="TType"/> now and registers it as the shared instance.</summary>
        public static void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => IocProvider.RegisterSingleton(typeof(TInterface), IocProvider.IocConstruct(typeof(TType)));

        /// <summary>Builds any type (registered or not) by injecting what is registered into its greediest usable constructor.</summary>
        public static T IocConstruct<T>() => (T)IocProvider.IocConstruct(typeof(T));

        /// <summary>Builds any type by injecting what is registered into its greediest usable constructor.</summary>
        public static object IocConstruct(Type type) => IocProvider.IocConstruct(type);
    }
}
