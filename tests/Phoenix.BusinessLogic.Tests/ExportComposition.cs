using System.Reflection;
using Galmeria.Phoenix.Common.Composition.Windows;
using Galmeria.Phoenix.Composition;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

/// <summary>
/// Composes the business logic the way the program's container does: every class of the given
/// assemblies that carries [Export] is registered for its exported service types (singleton when
/// the export says so), Lazy&lt;T&gt; and T[] imports are served, and the logging comes from the
/// program's container configuration.
/// </summary>
internal static class ExportComposition
{
    private sealed class LazyService<T> : Lazy<T>
    {
        public LazyService(IServiceProvider provider) : base(() => provider.GetRequiredService<T>())
        {
        }
    }

    public static ServiceProvider Compose(Action<IServiceCollection> outside, params Assembly[] assemblies)
    {
        IServiceCollection services = new ServiceCollection();
        Register(services, assemblies);
        outside(services);
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// As above, joined in one container with the instrument side as the program joins it: the hardware-abstraction facade
    /// (227) and the transformation engine (278) over the device layer as its programs compose it (120 + 087, on the wired
    /// hearing-instrument stand-in, see tests/DeviceLayer.Managers.Tests), and the fitting software's configuration (285),
    /// all over one configuration database that holds the product models the given action describes (see
    /// <see cref="ProductModels.Describe"/>).
    /// </summary>
    public static ServiceProvider Compose(Action<DeviceLayer.Engines.Tests.ModelFixture> productModels, Action<IServiceCollection> outside, params Assembly[] assemblies)
    {
        var host = new DeviceLayer.Managers.Tests.Host(services =>
        {
            Register(services, assemblies.Concat(new[]
            {
                typeof(Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.HearingInstrumentSaveSessionPipelineItem).Assembly,
                Type.GetType("Galmeria.Phoenix.BusinessLogic.TransformationEngine.TransformationEngine, Galmeria.Phoenix.BusinessLogic.TransformationEngine")!.Assembly,
            }).Distinct().ToArray());
            new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
            // The instruments the fitting software fits, as its start's container build (176) registers them.
            services.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new Galmeria.Phoenix.Application.Bootstrapper.AllInstrumentFilterProvider());
            outside(services);
        }, productModels);
        return (ServiceProvider)host.Services;
    }

    private static void Register(IServiceCollection services, Assembly[] assemblies)
    {
        services.AddTransient(typeof(Lazy<>), typeof(LazyService<>));
        new ContainerConfiguration().Configure(services);
        var serviceTypes = new HashSet<Type>();
        foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract))
        {
            foreach (var export in type.GetCustomAttributes<ExportAttribute>())
            {
                if (export.IsSingleton)
                {
                    services.AddSingleton(type, provider => Create(provider, type));
                }
                else
                {
                    services.AddTransient(type, provider => Create(provider, type));
                }

                if (export.ServiceName != null)
                {
                    foreach (var serviceType in export.ServiceTypes)
                    {
                        services.Add(new ServiceDescriptor(serviceType, export.ServiceName, (provider, _) => provider.GetRequiredService(type),
                            export.IsSingleton ? ServiceLifetime.Singleton : ServiceLifetime.Transient));
                    }
                }

                foreach (var serviceType in export.ServiceTypes.Where(serviceType => serviceType != type))
                {
                    services.Add(new ServiceDescriptor(serviceType, provider => provider.GetRequiredService(type),
                        export.IsSingleton ? ServiceLifetime.Singleton : ServiceLifetime.Transient));
                    serviceTypes.Add(serviceType);
                }
            }
        }

        foreach (var serviceType in serviceTypes)
        {
            // Lazy<T>[]: one Lazy per export of T, each built only when its Value is read.
            var lazyType = typeof(Lazy<>).MakeGenericType(serviceType);
            var exporters = assemblies.SelectMany(a => a.GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttributes<ExportAttribute>().Any(e => e.ServiceTypes.Contains(serviceType)))
                .ToArray();
            services.AddTransient(lazyType.MakeArrayType(), provider =>
            {
                var lazies = Array.CreateInstance(lazyType, exporters.Length);
                for (var i = 0; i < exporters.Length; i++)
                {
                    var exporter = exporters[i];
                    var factory = typeof(ExportComposition).GetMethod(nameof(LazyOf), BindingFlags.NonPublic | BindingFlags.Static)!.MakeGenericMethod(serviceType);
                    lazies.SetValue(factory.Invoke(null, new object[] { provider, exporter }), i);
                }

                return lazies;
            });

            var arrayType = serviceType.MakeArrayType();
            services.AddTransient(arrayType, provider =>
            {
                var all = provider.GetServices(serviceType).ToArray();
                var array = Array.CreateInstance(serviceType, all.Length);
                Array.Copy(all, array, all.Length);
                return array;
            });
        }
    }

    /// <summary>
    /// Builds an exported class through its [ImportingConstructor] (which may be internal), else its widest public
    /// constructor: an optional parameter ([Instance(IsOptional = true)] or a default value) takes null when nothing
    /// is registered.
    /// </summary>
    private static Lazy<T> LazyOf<T>(IServiceProvider provider, Type exporter) => new(() => (T)provider.GetRequiredService(exporter));

    private static object Create(IServiceProvider provider, Type type)
    {
        var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        var constructor = constructors.SingleOrDefault(c => c.GetCustomAttribute<ImportingConstructorAttribute>() != null)
            ?? constructors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).First();
        var arguments = constructor.GetParameters().Select(parameter =>
        {
            var instance = parameter.GetCustomAttribute<InstanceAttribute>();
            if (instance?.ServiceName != null && ((IKeyedServiceProvider)provider).GetKeyedService(parameter.ParameterType, instance.ServiceName) is { } named)
            {
                return named;
            }

            bool optional = parameter.HasDefaultValue || instance?.IsOptional == true;
            return optional
                ? provider.GetService(parameter.ParameterType) ?? (parameter.HasDefaultValue ? parameter.DefaultValue : null)
                : provider.GetRequiredService(parameter.ParameterType);
        }).ToArray();
        return constructor.Invoke(arguments);
    }
}
