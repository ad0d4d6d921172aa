// Stand-in for DryIoc (not served by any registry): a reflection-based container with the members the code calls.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DryIoc
{
    public enum IfUnresolved { Throw, ReturnDefault, ReturnDefaultIfNotRegistered }

    public enum IfAlreadyRegistered { AppendNotKeyed, Throw, Keep, Replace, AppendNewImplementation }

    public enum FactoryType { Service, Decorator, Wrapper }

    public interface IReuse { }

    public sealed class SingletonReuse : IReuse { public override string ToString() => "Singleton"; }

    public sealed class TransientReuse : IReuse { public override string ToString() => "Transient"; }

    public sealed class ScopedReuse : IReuse { public override string ToString() => "Scoped"; }

    public static class Reuse
    {
        public static readonly IReuse Transient = new TransientReuse();
        public static readonly IReuse Singleton = new SingletonReuse();
        public static readonly IReuse Scoped = new ScopedReuse();
        public static readonly IReuse InCurrentScope = Scoped;
    }

    public class Setup
    {
        public static readonly Setup Default = new Setup(FactoryType.Service);
        public static readonly Setup Decorator = new Setup(FactoryType.Decorator);
        protected Setup(FactoryType factoryType) { FactoryType = factoryType; }
        public FactoryType FactoryType { get; }
    }

    public class ContainerException : InvalidOperationException
    {
        public ContainerException(string message, Exception inner = null) : base(message, inner) { }
    }

    public sealed class Rules
    {
        public static readonly Rules Default = new Rules(false);
        private Rules(bool trackingDisposableTransients) { TrackingDisposableTransients = trackingDisposableTransients; }
        public bool TrackingDisposableTransients { get; }
        public Rules WithTrackingDisposableTransients() => new Rules(true);
    }

    /// <summary>How a registration makes its service.</summary>
    public abstract class Factory
    {
        private static int _lastId;
        private readonly object _singletonLock = new object();
        private bool _hasSingleton;
        private object _singleton;
        private readonly ConcurrentDictionary<Type, object> _closedSingletons = new ConcurrentDictionary<Type, object>();

        protected Factory(IReuse reuse, Setup setup)
        {
            Reuse = reuse ?? DryIoc.Reuse.Transient;
            Setup = setup ?? Setup.Default;
            FactoryID = System.Threading.Interlocked.Increment(ref _lastId);
        }

        public IReuse Reuse { get; }
        public Setup Setup { get; }
        public int FactoryID { get; }
        public virtual Type ImplementationType => null;

        protected internal abstract object CreateCore(Container container, Type serviceType, object decorated);

        internal object GetOrCreate(Container container, Type serviceType, object decorated)
        {
            if (Reuse is SingletonReuse && ImplementationType != null && ImplementationType.IsGenericTypeDefinition)
            {
                // An open generic registration has one singleton per closed service type.
                return _closedSingletons.GetOrAdd(serviceType, _ =>
                {
                    var created = CreateCore(container.Root, serviceType, decorated);
                    container.Root.TrackDisposable(created);
                    return created;
                });
            }
            if (Reuse is SingletonReuse)
            {
                if (_hasSingleton)
                    return _singleton;
                lock (_singletonLock)
                {
                    if (!_hasSingleton)
                    {
                        _singleton = CreateCore(container.Root, serviceType, decorated);
                        _hasSingleton = true;
                        container.Root.TrackDisposable(_singleton);
                    }
                    return _singleton;
                }
            }
            // A scoped factory caches its instance in whichever container resolves it, the root
            // included. DryIoc, with its default rules, throws when a scoped service is resolved
            // while no scope is open.
            if (Reuse is ScopedReuse)
                return container.GetOrAddScoped(this, () => CreateCore(container, serviceType, decorated));
            var created = CreateCore(container, serviceType, decorated);
            if (container.Rules.TrackingDisposableTransients)
                container.TrackDisposable(created);
            return created;
        }
    }

    public sealed class ReflectionFactory : Factory
    {
        private readonly Type _implementationType;
        private readonly Made _made;

        public ReflectionFactory(Type implementationType, IReuse reuse = null, Made made = null, Setup setup = null)
            : base(reuse, setup)
        {
            _implementationType = implementationType;
            _made = made;
        }

        public override Type ImplementationType => _implementationType;

        protected internal override object CreateCore(Container container, Type serviceType, object decorated)
        {
            if (_made?.FactoryExpression != null)
                return _made.Create(container);
            var type = _implementationType;
            if (type.IsGenericTypeDefinition)
                type = CloseImplementation(type, serviceType);
            return container.Construct(type, serviceType, decorated);
        }

        private static Type CloseImplementation(Type openImplementation, Type closedService)
        {
            if (openImplementation.GetGenericArguments().Length == closedService.GetGenericArguments().Length)
                return openImplementation.MakeGenericType(closedService.GetGenericArguments());
            throw new ContainerException($"Cannot close {openImplementation} for {closedService}.");
        }
    }

    public sealed class DelegateFactory : Factory
    {
        private readonly Func<IResolverContext, object> _factoryDelegate;

        public DelegateFactory(Func<IResolverContext, object> factoryDelegate, IReuse reuse = null, Setup setup = null)
            : base(reuse, setup)
        {
            _factoryDelegate = factoryDelegate ?? throw new ArgumentNullException(nameof(factoryDelegate));
        }

        public static DelegateFactory Of(Func<IResolverContext, object> factoryDelegate, IReuse reuse = null, Setup setup = null) =>
            new DelegateFactory(factoryDelegate, reuse, setup);

        protected internal override object CreateCore(Container container, Type serviceType, object decorated) =>
            _factoryDelegate(container);
    }

    public sealed class InstanceFactory : Factory
    {
        private readonly object _instance;

        public InstanceFactory(object instance) : base(DryIoc.Reuse.Transient, null) { _instance = instance; }

        public override Type ImplementationType => _instance?.GetType();

        protected internal override object CreateCore(Container container, Type serviceType, object decorated) => _instance;
    }

    /// <summary>Tells how to make a service: a factory expression with <see cref="Arg"/> placeholders.</summary>
    public class Made
    {
        internal LambdaExpression FactoryExpression { get; }
        private Func<IResolverContext, object> _compiled;

        protected Made(LambdaExpression factoryExpression) { FactoryExpression = factoryExpression; }

        public static TypedMade<T> Of<T>(Expression<Func<T>> serviceReturningExpression) => new TypedMade<T>(serviceReturningExpression);

        internal object Create(IResolverContext resolver)
        {
            if (_compiled == null)
            {
                var resolverParameter = Expression.Parameter(typeof(IResolverContext), "r");
                var body = new ArgRewriter(resolverParameter).Visit(FactoryExpression.Body);
                _compiled = Expression.Lambda<Func<IResolverContext, object>>(Expression.Convert(body, typeof(object)), resolverParameter).Compile();
            }
            return _compiled(resolver);
        }

        public sealed class TypedMade<T> : Made
        {
            internal TypedMade(LambdaExpression factoryExpression) : base(factoryExpression) { }
        }

        private sealed class ArgRewriter : ExpressionVisitor
        {
            private static readonly MethodInfo ResolveArgMethod = typeof(ArgRewriter).GetMethod(nameof(ResolveArg), BindingFlags.NonPublic | BindingFlags.Static);
            private readonly ParameterExpression _resolver;

            public ArgRewriter(ParameterExpression resolver) { _resolver = resolver; }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (node.Method.DeclaringType != typeof(Arg) || node.Method.Name != nameof(Arg.Of))
                    return base.VisitMethodCall(node);
                Expression key = Expression.Constant(null, typeof(object));
                Expression ifUnresolved = Expression.Constant(IfUnresolved.Throw);
                foreach (var (parameter, argument) in node.Method.GetParameters().Zip(node.Arguments, (p, a) => (p, a)))
                {
                    if (parameter.ParameterType == typeof(IfUnresolved))
                        ifUnresolved = Visit(argument);
                    else
                        key = Expression.Convert(Visit(argument), typeof(object));
                }
                var serviceType = node.Method.GetGenericArguments()[0];
                return Expression.Convert(
                    Expression.Call(ResolveArgMethod, _resolver, Expression.Constant(serviceType), key, ifUnresolved),
                    serviceType);
            }

            private static object ResolveArg(IResolverContext resolver, Type serviceType, object serviceKey, IfUnresolved ifUnresolved) =>
                resolver.Resolve(serviceType, serviceKey, ifUnresolved);
        }
    }

    /// <summary>Placeholders for the arguments of a <see cref="Made"/> factory expression.</summary>
    public static class Arg
    {
        public static T Of<T>() => default;
        public static T Of<T>(IfUnresolved ifUnresolved) => default;
        public static T Of<T>(object serviceKey) => default;
        public static T Of<T>(IfUnresolved ifUnresolved, object serviceKey) => default;
    }

    public interface IResolver : IServiceProvider
    {
        object Resolve(Type serviceType, IfUnresolved ifUnresolved);
        object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved = IfUnresolved.Throw);
        IEnumerable<object> ResolveMany(Type serviceType);
    }

    public interface IResolverContext : IResolver, IDisposable
    {
        IResolverContext OpenScope(object name = null);

        bool IsDisposed { get; }
    }

    public interface IRegistrator
    {
        void Register(Factory factory, Type serviceType, object serviceKey, IfAlreadyRegistered? ifAlreadyRegistered, bool isStaticallyChecked);
        bool IsRegistered(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition);
        void Unregister(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition);
    }

    /// <summary>One registration of the container: service type, its key and the factory.</summary>
    public readonly struct ServiceRegistrationInfo
    {
        public ServiceRegistrationInfo(Factory factory, Type serviceType, object optionalServiceKey)
        {
            Factory = factory;
            ServiceType = serviceType;
            OptionalServiceKey = optionalServiceKey;
        }

        public Factory Factory { get; }
        public Type ServiceType { get; }
        public object OptionalServiceKey { get; }
    }

    public interface IContainer : IRegistrator, IResolverContext
    {
        Rules Rules { get; }

        IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations();
    }

    public class Container : IContainer
    {
        private sealed class Registration
        {
            public Registration(Factory factory, object serviceKey) { Factory = factory; ServiceKey = serviceKey; }
            public Factory Factory { get; }
            public object ServiceKey { get; }
        }

        private sealed class Registry
        {
            /// <summary>Set by the Microsoft DI adapter: a single resolve of a service registered several times takes the last registration.</summary>
            public bool SelectLastRegisteredFactory;
            public readonly object Lock = new object();
            public readonly Dictionary<Type, List<Registration>> Services = new Dictionary<Type, List<Registration>>();
            public readonly Dictionary<Type, List<Factory>> Decorators = new Dictionary<Type, List<Factory>>();
        }

        private readonly Registry _registry;
        private readonly ConcurrentDictionary<int, object> _scoped = new ConcurrentDictionary<int, object>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        [ThreadStatic] private static HashSet<Type> _resolving;
        private bool _disposed;

        public bool IsDisposed => _disposed;

        public Container() : this(Rules.Default) { }

        public Container(Rules rules)
        {
            Rules = rules ?? Rules.Default;
            _registry = new Registry();
            Root = this;
        }

        public Container(Func<Rules, Rules> configure) : this(configure(Rules.Default)) { }

        /// <summary>The Microsoft DI rule: the last registration of a service wins a single resolve.</summary>
        internal void UseLastRegisteredFactory() => _registry.SelectLastRegisteredFactory = true;

        private Container(Container parent, object scopeName)
        {
            Rules = parent.Rules;
            _registry = parent._registry;
            Root = parent.Root;
            ScopeName = scopeName;
        }

        public Rules Rules { get; }
        internal Container Root { get; }
        public object ScopeName { get; }

        public IResolverContext OpenScope(object name = null) => new Container(this, name);

        /// <summary>
        /// This stub builds a container with a fresh, empty registry, so every registration is
        /// dropped. DryIoc's With keeps the registrations and changes only the rules.
        /// </summary>
        public Container With(Func<Rules, Rules> configure) => new Container(configure(Rules));

        // ---- registration ----

        public void Register(Factory factory, Type serviceType, object serviceKey, IfAlreadyRegistered? ifAlreadyRegistered, bool isStaticallyChecked)
        {
            if (factory == null) throw new ArgumentNullException(nameof(factory));
            if (serviceType == null) throw new ArgumentNullException(nameof(serviceType));
            var implementationType = factory.ImplementationType;
            if (isStaticallyChecked == false && implementationType != null && !implementationType.IsGenericTypeDefinition
                && !serviceType.IsGenericTypeDefinition && !serviceType.IsAssignableFrom(implementationType))
                throw new ContainerException($"{implementationType} does not implement {serviceType}.");
            lock (_registry.Lock)
            {
                if (factory.Setup.FactoryType == FactoryType.Decorator)
                {
                    if (!_registry.Decorators.TryGetValue(serviceType, out var decorators))
                        _registry.Decorators[serviceType] = decorators = new List<Factory>();
                    decorators.Add(factory);
                    return;
                }
                if (!_registry.Services.TryGetValue(serviceType, out var registrations))
                    _registry.Services[serviceType] = registrations = new List<Registration>();
                var existing = registrations.FindIndex(r => Equals(r.ServiceKey, serviceKey));
                var mode = ifAlreadyRegistered ?? (serviceKey == null ? IfAlreadyRegistered.AppendNotKeyed : IfAlreadyRegistered.Throw);
                if (existing >= 0)
                {
                    switch (mode)
                    {
                        case IfAlreadyRegistered.Throw:
                            throw new ContainerException($"{serviceType} with key {serviceKey ?? "(none)"} is already registered.");
                        case IfAlreadyRegistered.Keep:
                            return;
                        case IfAlreadyRegistered.Replace:
                            registrations.RemoveAll(r => Equals(r.ServiceKey, serviceKey));
                            break;
                        case IfAlreadyRegistered.AppendNewImplementation:
                            if (registrations.Any(r => Equals(r.ServiceKey, serviceKey) && r.Factory.ImplementationType != null
                                                       && r.Factory.ImplementationType == implementationType))
                                return;
                            break;
                        case IfAlreadyRegistered.AppendNotKeyed:
                            if (serviceKey != null)
                                throw new ContainerException($"{serviceType} with key {serviceKey} is already registered.");
                            break;
                    }
                }
                registrations.Add(new Registration(factory, serviceKey));
            }
        }

        public bool IsRegistered(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition)
        {
            lock (_registry.Lock)
            {
                if (factoryType == FactoryType.Decorator)
                    return _registry.Decorators.TryGetValue(serviceType, out var decorators) && decorators.Any(f => condition == null || condition(f));
                return _registry.Services.TryGetValue(serviceType, out var registrations)
                       && registrations.Any(r => (serviceKey == null || Equals(r.ServiceKey, serviceKey)) && (condition == null || condition(r.Factory)));
            }
        }

        public void Unregister(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition)
        {
            lock (_registry.Lock)
            {
                if (factoryType == FactoryType.Decorator)
                {
                    if (_registry.Decorators.TryGetValue(serviceType, out var decorators))
                        decorators.RemoveAll(f => condition == null || condition(f));
                    return;
                }
                if (_registry.Services.TryGetValue(serviceType, out var registrations))
                    registrations.RemoveAll(r => (serviceKey == null || Equals(r.ServiceKey, serviceKey)) && (condition == null || condition(r.Factory)));
            }
        }

        public IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations()
        {
            lock (_registry.Lock)
                return _registry.Services.SelectMany(service => service.Value.Select(registration =>
                    new ServiceRegistrationInfo(registration.Factory, service.Key, registration.ServiceKey))).ToList();
        }

        // ---- resolution ----

        public object GetService(Type serviceType) => Resolve(serviceType, null, IfUnresolved.ReturnDefaultIfNotRegistered);

        public object Resolve(Type serviceType, IfUnresolved ifUnresolved) => Resolve(serviceType, null, ifUnresolved);

        public object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved = IfUnresolved.Throw)
        {
            if (TryResolve(serviceType, serviceKey, out var service, out var error))
                return service;
            if (ifUnresolved == IfUnresolved.Throw)
                throw new ContainerException($"Unable to resolve {serviceType}{(serviceKey == null ? "" : $" with key {serviceKey}")}: {error}");
            if (ifUnresolved == IfUnresolved.ReturnDefaultIfNotRegistered && error != NotRegistered)
                throw new ContainerException($"Unable to resolve {serviceType}: {error}");
            return null;
        }

        public IEnumerable<object> ResolveMany(Type serviceType)
        {
            var factories = GetFactories(serviceType, null, all: true);
            if (factories.Count == 0 && serviceType.IsGenericType && serviceType.GetGenericTypeDefinition() == typeof(Lazy<>))
            {
                // Lazy<T>[]: one Lazy per registration of T, created when its Value is read.
                var itemType = serviceType.GetGenericArguments()[0];
                var method = typeof(Container).GetMethod(nameof(CreateLazyOf), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(itemType);
                return GetFactories(itemType, null, all: true).Select(f => method.Invoke(this, new object[] { f.Factory })).ToList();
            }
            if (factories.Count == 0 && serviceType.IsGenericType && serviceType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                // KeyValuePair<TKey, T>[]: one pair per registration whose key is a TKey, with its key; T may wrap the
                // registered service (Func<S>, Lazy<S>).
                var keyType = serviceType.GetGenericArguments()[0];
                var valueType = serviceType.GetGenericArguments()[1];
                var wrapped = valueType.IsGenericType && (valueType.GetGenericTypeDefinition() == typeof(Lazy<>) || valueType.GetGenericTypeDefinition() == typeof(Func<>));
                var registeredType = wrapped ? valueType.GetGenericArguments()[0] : valueType;
                return GetFactories(registeredType, null, all: true).Where(f => keyType.IsInstanceOfType(f.ServiceKey))
                    .Select(f => Activator.CreateInstance(serviceType, f.ServiceKey, wrapped ? Resolve(valueType, f.ServiceKey) : Create(f.Factory, valueType)))
                    .ToList();
            }
            // Every service is created at once into a list. DryIoc's ResolveMany by default
            // returns a lazy sequence that creates each service as it is enumerated.
            return factories.Select(f => Create(f.Factory, serviceType)).ToList();
        }

        private Lazy<T> CreateLazyOf<T>(Factory factory) => new Lazy<T>(() => (T)Create(factory, typeof(T)));

        private const string NotRegistered = "no registration";

        private List<Registration> GetFactories(Type serviceType, object serviceKey, bool all)
        {
            lock (_registry.Lock)
            {
                var result = new List<Registration>();
                if (_registry.Services.TryGetValue(serviceType, out var registrations))
                    result.AddRange(registrations.Where(r => all || Equals(r.ServiceKey, serviceKey)));
                if (serviceType.IsGenericType && !serviceType.IsGenericTypeDefinition
                    && _registry.Services.TryGetValue(serviceType.GetGenericTypeDefinition(), out var open))
                    result.AddRange(open.Where(r => all || Equals(r.ServiceKey, serviceKey)));
                return result;
            }
        }

        private bool TryResolve(Type serviceType, object serviceKey, out object service, out string error)
        {
            service = null;
            error = null;
            var registrations = GetFactories(serviceType, serviceKey, all: false);
            if (registrations.Count == 1 || (registrations.Count > 1 && _registry.SelectLastRegisteredFactory))
            {
                service = Create(registrations[registrations.Count - 1].Factory, serviceType);
                return true;
            }
            if (registrations.Count > 1)
            {
                error = $"{registrations.Count} registrations without a key";
                return false;
            }
            if (serviceType == typeof(IResolver) || serviceType == typeof(IResolverContext) || serviceType == typeof(IContainer)
                || serviceType == typeof(IRegistrator) || serviceType == typeof(IServiceProvider) || serviceType == typeof(Container))
            {
                service = this;
                return true;
            }
            if (serviceType.IsArray)
            {
                var itemType = serviceType.GetElementType();
                var items = ResolveMany(itemType).ToList();
                var array = Array.CreateInstance(itemType, items.Count);
                for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                service = array;
                return true;
            }
            if (serviceType.IsGenericType)
            {
                var definition = serviceType.GetGenericTypeDefinition();
                var arguments = serviceType.GetGenericArguments();
                if (definition == typeof(IEnumerable<>) || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>)
                    || definition == typeof(IList<>) || definition == typeof(ICollection<>))
                {
                    service = TryResolveFallback(arguments[0].MakeArrayType());
                    return true;
                }
                if (definition == typeof(Lazy<>))
                {
                    var itemType = arguments[0];
                    if (!CanResolve(itemType, serviceKey))
                    {
                        error = NotRegistered;
                        return false;
                    }
                    service = MakeLazy(itemType, serviceKey);
                    return true;
                }
                if (definition.FullName != null && definition.FullName.StartsWith("System.Func`", StringComparison.Ordinal))
                {
                    service = MakeFunc(serviceType, serviceKey);
                    return true;
                }
            }
            error = NotRegistered;
            return false;
        }

        private object TryResolveFallback(Type arrayType)
        {
            TryResolve(arrayType, null, out var value, out _);
            return value;
        }

        private bool CanResolve(Type serviceType, object serviceKey)
        {
            if (GetFactories(serviceType, serviceKey, all: false).Count > 0 || serviceType.IsArray)
                return true;
            if (!serviceType.IsGenericType)
                return false;
            var definition = serviceType.GetGenericTypeDefinition();
            return definition == typeof(IEnumerable<>) || definition == typeof(Lazy<>) && CanResolve(serviceType.GetGenericArguments()[0], serviceKey)
                   || definition.FullName != null && definition.FullName.StartsWith("System.Func`", StringComparison.Ordinal);
        }

        private object MakeLazy(Type itemType, object serviceKey)
        {
            var method = typeof(Container).GetMethod(nameof(CreateLazy), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(itemType);
            return method.Invoke(this, new[] { serviceKey });
        }

        private Lazy<T> CreateLazy<T>(object serviceKey) => new Lazy<T>(() => (T)Resolve(typeof(T), serviceKey, IfUnresolved.Throw));

        private object MakeFunc(Type funcType, object serviceKey)
        {
            var invoke = funcType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var arguments = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            var call = Expression.Call(Expression.Constant(this), typeof(Container).GetMethod(nameof(ResolveWithArguments), BindingFlags.NonPublic | BindingFlags.Instance),
                Expression.Constant(invoke.ReturnType, typeof(Type)), Expression.Constant(serviceKey, typeof(object)), arguments);
            return Expression.Lambda(funcType, Expression.Convert(call, invoke.ReturnType), parameters).Compile();
        }

        private object ResolveWithArguments(Type serviceType, object serviceKey, object[] arguments)
        {
            if (arguments.Length == 0)
                return Resolve(serviceType, serviceKey, IfUnresolved.Throw);
            var registrations = GetFactories(serviceType, serviceKey, all: false);
            // When the service is not registered exactly once, this stub constructs the requested
            // type itself, provided it is concrete. DryIoc needs a registration for a Func with
            // arguments to resolve.
            var implementation = registrations.Count == 1 ? registrations[0].Factory.ImplementationType : serviceType;
            if (implementation == null || implementation.IsAbstract)
                throw new ContainerException($"Unable to create {serviceType} with arguments.");
            return Construct(implementation, serviceType, null, arguments);
        }

        private object Create(Factory factory, Type serviceType)
        {
            if (_disposed)
                throw new ContainerException("Container is disposed.");
            var created = factory.GetOrCreate(this, serviceType, null);
            return Decorate(serviceType, created);
        }

        private object Decorate(Type serviceType, object service)
        {
            List<Factory> decorators;
            lock (_registry.Lock)
            {
                decorators = new List<Factory>();
                if (_registry.Decorators.TryGetValue(serviceType, out var exact)) decorators.AddRange(exact);
                if (serviceType.IsGenericType && _registry.Decorators.TryGetValue(serviceType.GetGenericTypeDefinition(), out var open))
                    decorators.AddRange(open);
            }
            foreach (var decorator in decorators.OrderBy(d => d.FactoryID))
            {
                var inner = service;
                // Only singleton decorators go through their reuse. Any other decorator, scoped
                // ones included, is built anew on each resolve, whereas DryIoc applies a
                // decorator's reuse as it does for services.
                service = decorator.Reuse is SingletonReuse
                    ? decorator.GetOrCreate(this, serviceType, inner)
                    : decorator.CreateCore(this, serviceType, inner);
            }
            return service;
        }

        internal object GetOrAddScoped(Factory factory, Func<object> create)
        {
            return _scoped.GetOrAdd(factory.FactoryID, _ =>
            {
                var created = create();
                TrackDisposable(created);
                return created;
            });
        }

        internal void TrackDisposable(object created)
        {
            if (created is IDisposable disposable && !ReferenceEquals(created, this))
                lock (_disposables) _disposables.Add(disposable);
        }

        internal object Construct(Type implementationType, Type serviceType, object decorated, object[] arguments = null)
        {
            var resolving = _resolving ??= new HashSet<Type>();
            if (!resolving.Add(implementationType))
                throw new ContainerException($"Recursive dependency detected when resolving {implementationType}.");
            try
            {
                var constructors = implementationType.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
                // With no public constructor, this stub falls back to non-public ones, which
                // DryIoc does not select under its default rules.
                if (constructors.Length == 0)
                    constructors = implementationType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance);
                string lastError = null;
                // Constructors are tried from the most parameters down, and the first one whose
                // parameters all resolve is used. DryIoc by default requires a single public
                // constructor and throws when there are several.
                foreach (var constructor in constructors.OrderByDescending(c => c.GetParameters().Length))
                {
                    var parameters = constructor.GetParameters();
                    var values = new object[parameters.Length];
                    var usedArguments = new bool[arguments?.Length ?? 0];
                    var ok = true;
                    for (var i = 0; i < parameters.Length && ok; i++)
                    {
                        var parameterType = parameters[i].ParameterType;
                        var argumentIndex = FindArgument(arguments, usedArguments, parameterType);
                        if (argumentIndex >= 0)
                        {
                            values[i] = arguments[argumentIndex];
                            usedArguments[argumentIndex] = true;
                        }
                        else if (decorated != null && parameterType.IsInstanceOfType(decorated) && parameterType.IsAssignableFrom(serviceType))
                            values[i] = decorated;
                        else if (decorated != null && parameterType.IsGenericType && parameterType.GetGenericTypeDefinition() == typeof(Lazy<>)
                                 && parameterType.GetGenericArguments()[0] == serviceType)
                        {
                            var inner = decorated;
                            values[i] = Activator.CreateInstance(parameterType, MakeConstantFunc(serviceType, inner));
                        }
                        else if (TryResolve(parameterType, null, out var value, out var error))
                            values[i] = value;
                        else if (parameters[i].HasDefaultValue)
                            values[i] = parameters[i].DefaultValue;
                        else
                        {
                            ok = false;
                            lastError = $"parameter {parameters[i].Name} of type {parameterType}: {error}";
                        }
                    }
                    if (ok)
                        return constructor.Invoke(values);
                }
                throw new ContainerException($"Unable to construct {implementationType}: {lastError ?? "no constructor"}.");
            }
            finally
            {
                resolving.Remove(implementationType);
            }
        }

        private static object MakeConstantFunc(Type type, object value)
        {
            var body = Expression.Convert(Expression.Constant(value), type);
            return Expression.Lambda(typeof(Func<>).MakeGenericType(type), body).Compile();
        }

        private static int FindArgument(object[] arguments, bool[] used, Type parameterType)
        {
            if (arguments == null) return -1;
            for (var i = 0; i < arguments.Length; i++)
                if (!used[i] && (arguments[i] == null ? !parameterType.IsValueType : parameterType.IsInstanceOfType(arguments[i])))
                    return i;
            return -1;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            List<IDisposable> disposables;
            lock (_disposables)
            {
                disposables = new List<IDisposable>(_disposables);
                _disposables.Clear();
            }
            for (var i = disposables.Count - 1; i >= 0; i--)
                disposables[i].Dispose();
        }
    }
}
