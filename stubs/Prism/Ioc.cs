// Stand-in for Prism (Prism.Forms/DryIoc): registration interface and a small constructor-injection container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry RegisterInstance<T>(T instance);
        /// <summary>Registers the page under its class name, without a view model.</summary>
        IContainerRegistry RegisterForNavigation<TView>() where TView : Page;
        /// <summary>Registers the page under its class name with the view model it gets as BindingContext.</summary>
        IContainerRegistry RegisterForNavigation<TView, TViewModel>() where TView : Page where TViewModel : class;
    }

    /// <summary>
    /// Resolves registered types, and any concrete class, through its greediest public constructor
    /// whose parameters can all be resolved.
    /// </summary>
    internal sealed class Container : IContainerRegistry
    {
        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();
        private readonly object gate = new object();

        // Navigation name to page type and view model type (null when none).
        public Dictionary<string, KeyValuePair<Type, Type>> Pages { get; } = new Dictionary<string, KeyValuePair<Type, Type>>();

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            factories[typeof(TFrom)] = () => Create(typeof(TTo));
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            object instance = null;
            factories[typeof(TFrom)] = () => { lock (gate) return instance ?? (instance = Create(typeof(TTo))); };
            return this;
        }

        public IContainerRegistry RegisterInstance<T>(T instance)
        {
            factories[typeof(T)] = () => instance;
            return this;
        }

        /// <summary>
        /// Takes no name argument, so a page is always keyed by its class name. Prism's overload
        /// also accepts an optional custom navigation name.
        /// </summary>
        public IContainerRegistry RegisterForNavigation<TView>() where TView : Page
        {
            Pages[typeof(TView).Name] = new KeyValuePair<Type, Type>(typeof(TView), null);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>() where TView : Page where TViewModel : class
        {
            Pages[typeof(TView).Name] = new KeyValuePair<Type, Type>(typeof(TView), typeof(TViewModel));
            return this;
        }

        public Type ViewModelFor(Type pageType) =>
            Pages.Values.FirstOrDefault(p => p.Key == pageType).Value;

        /// <summary>Resolves a type; the given instances serve constructor parameters of their types.</summary>
        public object Resolve(Type type, params object[] given)
        {
            var supplied = given.FirstOrDefault(type.IsInstanceOfType);
            if (supplied != null) return supplied;
            if (factories.TryGetValue(type, out var factory)) return factory();
            if (IsConstructible(type)) return Create(type, given);
            throw new InvalidOperationException($"No registration for {type.FullName}.");
        }

        private object Create(Type type, params object[] given)
        {
            var constructors = type.GetTypeInfo().DeclaredConstructors
                .Where(c => c.IsPublic && !c.IsStatic)
                .OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                if (!parameters.All(p => CanResolve(p, given)))
                    continue;
                var arguments = parameters.Select(p => Known(p.ParameterType, given) || !p.HasDefaultValue
                    ? Resolve(p.ParameterType, given) : p.DefaultValue).ToArray();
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
            throw new InvalidOperationException($"No constructor of {type.FullName} can be satisfied.");
        }

        private bool Known(Type type, object[] given) =>
            factories.ContainsKey(type) || given.Any(type.IsInstanceOfType);

        // Optional parameters of unknown types take their default value.
        private bool CanResolve(ParameterInfo parameter, object[] given) =>
            Known(parameter.ParameterType, given) || parameter.HasDefaultValue || IsConstructible(parameter.ParameterType);

        private static bool IsConstructible(Type type)
        {
            var info = type.GetTypeInfo();
            return info.IsClass && !info.IsAbstract && !info.IsGenericTypeDefinition && type != typeof(string)
                && info.DeclaredConstructors.Any(c => c.IsPublic && !c.IsStatic);
        }
    }
}
