using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpConfig.Composition;

/// <summary>
/// WHen using transient services (created on every resolve) in combination 
/// with the <see cref="ServiceCollectionExtensions.AddOrReplaceTransient{T}(Microsoft.Extensions.DependencyInjection.IServiceCollection,System.Func{System.IServiceProvider,T},string)"/>
/// functionality, you might need to access a specific named (and replaced) instance of a service.
/// </summary>
public static class ServiceProviderExtensions
{
    /// <summary>
    /// Gets the named (optional and potentially replaced) service from the service provider.
    /// </summary>
    /// <typeparam name="T">The type of service to get.</typeparam>
    /// <param name="provider">The service provider instance.</param>
    /// <param name="nameOfInstance">The name of the desired service instance.</param>
    /// <returns>The instance of service or <code>null</code>.</returns>
    public static T? GetService<T>(this IServiceProvider provider, string nameOfInstance)
        where T : class
    {
        // Every INamedClass<T> is resolved, but Instance.Value is read only for the match.
        // SingleOrDefault throws InvalidOperationException when two registrations share the name;
        // no match returns null.
        return provider.GetServices<INamedClass<T>>()
            .SingleOrDefault(a => a.Name == nameOfInstance)?.Instance.Value;
    }

    /// <summary>
    /// Gets the required named (and potentially replaced) service from the service provider.
    /// </summary>
    /// <typeparam name="T">The type of service to get.</typeparam>
    /// <param name="provider">The service provider instance.</param>
    /// <param name="nameOfInstance">The name of the required service instance.</param>
    /// <returns>The instance of service.</returns>
    /// <exception cref="InvalidOperationException">If no service of the required type by that name has been registered.</exception>
    public static T GetRequiredService<T>(this IServiceProvider provider, string nameOfInstance) 
        where T : class
    {
        // Same lookup as GetService: a duplicate name throws from SingleOrDefault, and a missing
        // one reaches the throw below.
        var instance = provider.GetServices<INamedClass<T>>()
            .SingleOrDefault(a => a.Name == nameOfInstance);
        if (instance is not null)
        {
            return instance.Instance.Value;
        }
        throw new InvalidOperationException($"Required named service '{nameOfInstance}' of type {typeof(T).FullName} was not registered in composition.");
    }
}
