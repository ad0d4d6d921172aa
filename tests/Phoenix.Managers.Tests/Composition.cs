using System.Reflection;
using Galmeria.Phoenix.Common.Composition.Windows;
using Galmeria.Phoenix.Composition;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Managers.Tests;

/// <summary>
/// Joins the business logic the way the program does: every class of the given assemblies that
/// carries [Export] is registered for its service types (one shared instance when IsSingleton),
/// on top of the logging composition (284). The container hands out Lazy&lt;T&gt;.
/// </summary>
internal static class Composition
{
    private sealed class LazyService<T> : Lazy<T>
    {
        public LazyService(IServiceProvider provider) : base(() => provider.GetRequiredService<T>())
        {
        }
    }

    internal static ServiceCollection Services(params Assembly[] assemblies)
    {
        var services = new ServiceCollection();
        services.AddTransient(typeof(Lazy<>), typeof(LazyService<>));
        new ContainerConfiguration().Configure(services);
        foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract))
        {
            var exports = type.GetCustomAttributes<ExportAttribute>().ToArray();
            if (exports.Length == 0)
            {
                continue;
            }

            bool singleton = exports.Any(e => e.IsSingleton);
            if (singleton)
            {
                services.AddSingleton(type);
            }
            else
            {
                services.AddTransient(type);
            }

            foreach (var serviceType in exports.SelectMany(e => e.ServiceTypes).Distinct().Where(s => s != type))
            {
                var implementation = type;
                if (singleton)
                {
                    services.AddSingleton(serviceType, provider => provider.GetRequiredService(implementation));
                }
                else
                {
                    services.AddTransient(serviceType, provider => provider.GetRequiredService(implementation));
                }
            }
        }

        return services;
    }
}
