using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DryIoc;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Composition
{
    /// <summary>
    /// Registration class for the business logic: every class of the business-logic assemblies next to the program that
    /// carries [Export] is registered for its exported service types (under the export's name, singleton when the export
    /// says so) and built through its [ImportingConstructor], else its widest public constructor.
    /// </summary>
    public sealed class ContainerConfiguration
    {
        /// <summary>The file names of the business-logic assemblies.</summary>
        private const string AssemblyPattern = "Galmeria.Phoenix.BusinessLogic.*.dll";

        /// <summary>The file names of the audiology service's assemblies (its program and restore-settings services export to the business logic).</summary>
        private const string AudiologyServicePattern = "Syrora.AudiologyService*.dll";

        /// <summary>
        /// The business logic's shared assembly (the pattern does not match it), the office (its business logic and data
        /// providers) and the Noah module API its Noah office uses.
        /// </summary>
        private static readonly string[] MoreAssemblies = { "Galmeria.Phoenix.BusinessLogic.dll", "Galmeria.dll", "Galmeria.Phoenix.ModuleApi.NoahProxy.dll" };

        /// <summary>
        /// Configures the specified builder.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public void Configure(IRegistrator builder)
        {
            var own = typeof(ContainerConfiguration).Assembly;
            var folder = Path.GetDirectoryName(own.Location);
            var assemblies = Directory.GetFiles(folder, AssemblyPattern).Concat(Directory.GetFiles(folder, AudiologyServicePattern)).OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .Concat(MoreAssemblies.Select(file => Path.Combine(folder, file)).Where(File.Exists))
                .Select(AssemblyName.GetAssemblyName)
                .Where(name => name.Name != own.GetName().Name)
                .Select(Assembly.Load);
            RegisterExports(builder, assemblies);

            // The business logic reports to the application through its event broker: the head of the application's
            // broker chain (aggregating -> cache support -> callback), which the application composition keys.
            builder.Register(typeof(IFittingEngineEventBroker),
                DelegateFactory.Of(r => r.Resolve(typeof(IFittingEngineEventBroker), "FittingEngineAggregating", IfUnresolved.Throw)), null, null);

            // The office reports to the application through its callback, which the application composition keys.
            builder.Register(typeof(IOfficeSystemCallback),
                DelegateFactory.Of(r => r.Resolve(typeof(IOfficeSystemCallback), "OfficeCallback", IfUnresolved.Throw)), null, null);
        }

        /// <summary>Registers the [Export]-marked classes of the assemblies.</summary>
        public static void RegisterExports(IRegistrator builder, IEnumerable<Assembly> assemblies)
        {
            var unnamed = new HashSet<Type>();
            var named = new List<(Type ServiceType, Factory Factory, string Name)>();
            foreach (var type in assemblies.SelectMany(TypesOf).Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                foreach (var export in type.GetCustomAttributes<ExportAttribute>())
                {
                    // One factory per export: a singleton export gives the same instance for each of its service types.
                    var implementation = type;
                    var factory = DelegateFactory.Of(r => Create(r, implementation), export.IsSingleton ? Reuse.Singleton : Reuse.Transient);
                    var serviceTypes = export.ServiceTypes.Length == 0 ? new[] { type } : export.ServiceTypes;
                    foreach (var serviceType in serviceTypes)
                    {
                        builder.Register(factory, serviceType, export.ServiceName, null, false);
                        if (export.ServiceName == "Implementation")
                        {
                            // The application's cached layers (175) wrap a business service through its "ServiceWrapperForCache" key.
                            builder.Register(factory, serviceType, "ServiceWrapperForCache", null, false);
                        }
                        if (export.ServiceName == null)
                        {
                            unnamed.Add(serviceType);
                        }
                        else
                        {
                            named.Add((serviceType, factory, export.ServiceName));
                        }
                    }
                }

                // An exported class's [ImportingFactory] delegate builds the class: the delegate's arguments fill the
                // constructor parameters of the same name, the others come from the container as for the export.
                foreach (var delegateType in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(t => t.IsSubclassOf(typeof(Delegate)) && t.GetCustomAttribute<ImportingFactoryAttribute>() != null && type.IsDefined(typeof(ExportAttribute), false)))
                {
                    var implementation = type;
                    builder.Register(DelegateFactory.Of(r => FactoryDelegate(r, delegateType, implementation), Reuse.Singleton), delegateType, null, null, false);
                }
            }

            // An open generic export (211's LoggingSupport<T> as ILoggingSupport<>) is registered open: the container closes it per request.
            foreach (var type in assemblies.SelectMany(TypesOf).Where(t => t.IsClass && !t.IsAbstract && t.IsGenericTypeDefinition))
            {
                foreach (var export in type.GetCustomAttributes<ExportAttribute>())
                {
                    foreach (var serviceType in export.ServiceTypes.Length == 0 ? new[] { type } : export.ServiceTypes)
                    {
                        builder.Register(serviceType, type, export.IsSingleton ? Reuse.Singleton : Reuse.Transient, serviceKey: export.ServiceName);
                    }
                }
            }

            // A service exported under names only stays reachable without a name (the facade asks for the service itself):
            // its "Implementation" export first (the outer layer, e.g. the office managers' error-handling wrappers).
            foreach (var (serviceType, factory, _) in named.OrderBy(n => n.Name != "Implementation"))
            {
                if (unnamed.Add(serviceType))
                {
                    builder.Register(factory, serviceType, null, null, false);
                }
            }
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// Builds an exported class: a parameter marked [Instance("name")] takes the service registered under that name;
        /// an optional one ([Instance(IsOptional = true)] or a default value) takes its default when nothing is registered.
        /// </summary>
        private static object Create(IResolverContext resolver, Type type) => Create(resolver, type, Array.Empty<string>(), Array.Empty<object>());

        private static object Create(IResolverContext resolver, Type type, string[] givenNames, object[] given)
        {
            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var constructor = constructors.SingleOrDefault(c => c.GetCustomAttribute<ImportingConstructorAttribute>() != null)
                ?? constructors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(parameter =>
            {
                if (Array.IndexOf(givenNames, parameter.Name) is var index and >= 0)
                {
                    return given[index];
                }

                var instance = parameter.GetCustomAttribute<InstanceAttribute>();
                var optional = parameter.HasDefaultValue || instance?.IsOptional == true;
                var parameterType = parameter.ParameterType;
                if (parameterType.IsArray && parameterType.GetElementType().IsGenericType
                    && parameterType.GetElementType().GetGenericTypeDefinition() == typeof(Lazy<>))
                {
                    // Lazy<T>[]: one Lazy per export of T.
                    return LazyArray(resolver, parameterType.GetElementType());
                }

                // A name no export carries (the service wrapper of a service) is the service itself.
                var key = instance?.ServiceName != null && IsRegistered(resolver, parameterType, instance.ServiceName)
                    ? instance.ServiceName
                    : null;
                var service = resolver.Resolve(parameterType, key,
                    optional ? IfUnresolved.ReturnDefaultIfNotRegistered : IfUnresolved.Throw);
                return service ?? (parameter.HasDefaultValue ? parameter.DefaultValue : null);
            }).ToArray();
            return constructor.Invoke(arguments);
        }

        private static Delegate FactoryDelegate(IResolverContext resolver, Type delegateType, Type type)
        {
            var arguments = delegateType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var values = Expression.NewArrayInit(typeof(object), arguments.Select(a => Expression.Convert(a, typeof(object))));
            var names = arguments.Select(a => a.Name).ToArray();
            Func<object[], object> create = given => Create(resolver, type, names, given);
            var body = Expression.Convert(Expression.Invoke(Expression.Constant(create), values), delegateType.GetMethod("Invoke").ReturnType);
            return Expression.Lambda(delegateType, body, arguments).Compile();
        }

        private static bool IsRegistered(IResolverContext resolver, Type serviceType, string serviceKey)
        {
            var lazy = serviceType.IsGenericType && serviceType.GetGenericTypeDefinition() == typeof(Lazy<>);
            return resolver is IRegistrator registrator && registrator.IsRegistered(lazy ? serviceType.GetGenericArguments()[0] : serviceType, serviceKey);
        }

        private static Array LazyArray(IResolverContext resolver, Type lazyType)
        {
            var services = resolver.ResolveMany(lazyType.GetGenericArguments()[0]).ToArray();
            var lazies = Array.CreateInstance(lazyType, services.Length);
            for (var i = 0; i < services.Length; i++)
            {
                lazies.SetValue(typeof(ContainerConfiguration).GetMethod(nameof(LazyOf), BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(lazyType.GetGenericArguments()[0]).Invoke(null, new[] { services[i] }), i);
            }

            return lazies;
        }

        private static Lazy<T> LazyOf<T>(object service) => new Lazy<T>(() => (T)service);
    }
}
