// Stand-in for Prism.Forms / Prism.DryIoc.Forms: Prism.IPlatformInitializer and Prism.Ioc (the
// container the app registers into and resolves from). Neither package is served here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(Ioc.IContainerRegistry containerRegistry);
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<T>();
        void RegisterInstance<T>(T instance);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            => SimpleContainer.Of(registry).AddPage(name ?? typeof(TView).Name, typeof(TView), null);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            => SimpleContainer.Of(registry).AddPage(name ?? typeof(TView).Name, typeof(TView), typeof(TViewModel));
    }

    /// <summary>
    /// A small container: transient unless registered as singleton or instance; a class builds
    /// through its public constructor with the most parameters that can all be resolved; a
    /// concrete class that was never registered builds too.
    /// </summary>
    internal sealed class SimpleContainer : IContainerRegistry, IContainerProvider
    {
        private sealed class Registration
        {
            public Type Implementation;
            public bool Singleton;
            public object Instance;
            public bool HasInstance;
        }

        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly Dictionary<string, (Type View, Type ViewModel)> _pages = new Dictionary<string, (Type, Type)>();
        private readonly object _lock = new object();

        /// <summary>
        /// Prism's RegisterForNavigation works through any IContainerRegistry; this stub accepts
        /// only its own SimpleContainer and throws for any other.
        /// </summary>
        internal static SimpleContainer Of(IContainerRegistry registry) =>
            registry as SimpleContainer ?? throw new NotSupportedException("RegisterForNavigation needs the PrismApplication's container.");

        public void Register<TFrom, TTo>() where TTo : TFrom => Add(typeof(TFrom), typeof(TTo), false);
        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => Add(typeof(TFrom), typeof(TTo), true);
        public void RegisterSingleton<T>() => Add(typeof(T), typeof(T), true);

        public void RegisterInstance<T>(T instance)
        {
            lock (_lock) _registrations[typeof(T)] = new Registration { Instance = instance, HasInstance = true, Singleton = true };
        }

        private void Add(Type from, Type to, bool singleton)
        {
            lock (_lock) _registrations[from] = new Registration { Implementation = to, Singleton = singleton };
        }

        internal void AddPage(string name, Type view, Type viewModel)
        {
            lock (_lock) _pages[name] = (view, viewModel);
        }

        internal (Type View, Type ViewModel) PageFor(string name)
        {
            lock (_lock)
            {
                if (_pages.TryGetValue(name, out var page)) return page;
            }
            throw new KeyNotFoundException($"No page is registered for navigation under the name '{name}'.");
        }

        public object Resolve(Type type) => Resolve(type, null);

        /// <summary>Resolves with some types answered by the caller (a page's own navigation service).</summary>
        internal object Resolve(Type type, IDictionary<Type, object> overrides)
        {
            if (overrides != null && overrides.TryGetValue(type, out var given)) return given;

            Registration registration;
            lock (_lock) _registrations.TryGetValue(type, out registration);

            if (registration == null)
            {
                // DryIoc reports an unresolvable type with its ContainerException; this stub
                // throws an InvalidOperationException instead.
                if (!IsBuildable(type)) throw new InvalidOperationException($"Cannot resolve {type.FullName}: it is not registered.");
                return Build(type, overrides);
            }
            if (!registration.Singleton) return Build(registration.Implementation, overrides);

            lock (registration)
            {
                if (!registration.HasInstance)
                {
                    registration.Instance = Build(registration.Implementation, null);
                    registration.HasInstance = true;
                }
                return registration.Instance;
            }
        }

        private bool CanResolve(Type type, IDictionary<Type, object> overrides)
        {
            if (overrides != null && overrides.ContainsKey(type)) return true;
            lock (_lock) if (_registrations.ContainsKey(type)) return true;
            return IsBuildable(type);
        }

        private static bool IsBuildable(Type type)
        {
            var info = type.GetTypeInfo();
            return info.IsClass && !info.IsAbstract && !info.IsGenericTypeDefinition && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type);
        }

        /// <summary>
        /// This stub has no check for a type that depends on itself, which DryIoc reports as a
        /// recursive dependency.
        /// </summary>
        private object Build(Type type, IDictionary<Type, object> overrides)
        {
            var constructor = type.GetTypeInfo().DeclaredConstructors
                .Where(c => c.IsPublic && !c.IsStatic)
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, overrides)))
                ?? throw new InvalidOperationException($"Cannot build {type.FullName}: no public constructor whose parameters can all be resolved.");

            var arguments = constructor.GetParameters()
                .Select(p => p.HasDefaultValue && !CanResolve(p.ParameterType, overrides) ? p.DefaultValue : Resolve(p.ParameterType, overrides))
                .ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
