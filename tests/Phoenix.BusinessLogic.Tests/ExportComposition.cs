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
        services.AddTransient(typeof(Lazy<>), typeof(LazyService<>));
        new ContainerConfiguration().Configure(services);
        var serviceTypes = new HashSet<Type>();
        foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract))
        {
            foreach (var export in type.GetCustomAttributes<ExportAttribute>())
            {
                if (export.IsSingleton)
                {
                    services.AddSingleton(type);
                }
                else
                {
                    services.AddTransient(type);
                }

                foreach (var serviceType in export.ServiceTypes)
                {
                    services.Add(new ServiceDescriptor(serviceType, provider => provider.GetRequiredService(type),
                        export.IsSingleton ? ServiceLifetime.Singleton : ServiceLifetime.Transient));
                    serviceTypes.Add(serviceType);
                }
            }
        }

        foreach (var serviceType in serviceTypes)
        {
            var arrayType = serviceType.MakeArrayType();
            services.AddTransient(arrayType, provider =>
            {
                var all = provider.GetServices(serviceType).ToArray();
                var array = Array.CreateInstance(serviceType, all.Length);
                Array.Copy(all, array, all.Length);
                return array;
            });
        }

        outside(services);
        return services.BuildServiceProvider();
    }
}
