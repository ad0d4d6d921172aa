using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpConfig.Composition;

/// <summary>
/// Named registrations are stored as INamedClass&lt;T&gt; entries, so several instances of one T
/// can coexist and be told apart by name. ServiceProviderExtensions.GetService&lt;T&gt;(name) picks
/// them back out.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers a transient services (created on every resolve)
    /// It accepts an InstanceName for this specific instance.
    /// This allows consumers for require or provide far more specific instances for components like Service 
    /// </summary>
    /// <typeparam name="T">The type of the service.</typeparam>
    /// <param name="serviceCollection">The service collection.</param>
    /// <param name="valueFactory">The delegate that is invoked in order to create the service.</param>
    /// <param name="nameOfInstance">The specific name of this instance.</param>
    public static void  AddTransient<T>(
        this IServiceCollection serviceCollection,
        Func<IServiceProvider, T> valueFactory,
        string nameOfInstance)
    {
        // valueFactory is not run here; NamedClass defers it until its Instance.Value is first
        // read.
        serviceCollection.AddTransient<INamedClass<T>>(provider => new NamedClass<T>(() => valueFactory(provider), nameOfInstance));
    }

        /// <summary>
    /// Replaces a registered transient instance of type T with a new transient instance of type T.
    /// </summary>
    /// <typeparam name="T">The service type.</typeparam>
    /// <param name="serviceCollection">The service collection.</param>
    /// <param name="newValue">The new instance of type T that should be returned by the service provider.</param>
    public static void AddOrReplaceTransient<T>(
        this IServiceCollection serviceCollection, 
        T newValue)
            where T : class
    {
        // Only the first transient registration of T is removed; registrations of T under other
        // lifetimes stay.
        var descriptorToReplace = serviceCollection.FirstOrDefault(s => s.ServiceType == typeof(T) && s.Lifetime == ServiceLifetime.Transient);
        if (descriptorToReplace != null)
        {
            serviceCollection.Remove(descriptorToReplace);
        }
        // The factory returns the captured object, so every resolve yields this same instance
        // despite the transient lifetime.
        serviceCollection.AddTransient<T>(provider => newValue);
    }

    /// <summary>
    /// Registers or replaces a transient services (created on every resolve)
    /// It accepts an InstanceName for this specific instance.
    /// This allows consumers for require or provide far more specific instances for components like Service 
    /// </summary>
    /// <typeparam name="T">The type of the service.</typeparam>
    /// <param name="serviceCollection">The service collection.</param>
    /// <param name="valueFactory">The delegate that is invoked in order to create the service.</param>
    /// <param name="nameOfInstance">The specific name of this instance.</param>
    public static void AddOrReplaceTransient<T>(
        this IServiceCollection serviceCollection,
        Func<IServiceProvider, T> valueFactory,
        string nameOfInstance) 
            where T : class
    {
        foreach (var descriptorToReplace in serviceCollection.Where(s => s.ServiceType == typeof(INamedClass<T>) && s.Lifetime == ServiceLifetime.Transient))
        {
            // Calling the factory with a null provider only builds the NamedClass wrapper so its
            // Name can be read. valueFactory stays unrun because Instance is lazy.
            var namedClass = 
                descriptorToReplace.ImplementationInstance as INamedClass<T> 
                ?? descriptorToReplace.ImplementationFactory(null) as INamedClass<T>;
            if (namedClass.Name == nameOfInstance)
            {
                serviceCollection.Remove(descriptorToReplace);
                // Leaving the loop right after Remove keeps the enumeration from continuing over a
                // modified collection. Only the first entry with a matching name is replaced.
                break;
            }
        }
        // This runs whether or not a match was found, so it also works as a plain registration.
        serviceCollection.AddTransient<INamedClass<T>>(provider => new NamedClass<T>(() => valueFactory(provider), nameOfInstance));
    }

        
    /// <summary>
    /// Registers a singleton services (created once)
    /// It accepts an InstanceName for this specific instance.
    /// This allows consumers for require or provide far more specific instances for components like Service 
    /// </summary>
    /// <typeparam name="T">The type of the service.</typeparam>
    /// <param name="serviceCollection">The service collection.</param>
    /// <param name="valueFactory">The delegate that is invoked in order to create the service.</param>
    /// <param name="nameOfInstance">The specific name of this instance.</param>
    public static void AddSingleton<T>(
        this IServiceCollection serviceCollection,
        Func<IServiceProvider, T> valueFactory,
        string nameOfInstance)
    {
        // The singleton is the NamedClass wrapper. Its lazy Instance makes valueFactory run at
        // most once, on first read.
        serviceCollection.AddSingleton<INamedClass<T>>(provider => new NamedClass<T>(() => valueFactory(provider), nameOfInstance));
    }

    /// <summary>
    /// Replaces a registered singleton instance of type T with a new singleton instance of type T.
    /// </summary>
    /// <typeparam name="T">The service type.</typeparam>
    /// <param name="serviceCollection">The service collection.</param>
    /// <param name="newValue">The new instance of type T that should be returned by the service provider.</param>
    public static void AddOrReplaceSingleton<T>(
        this IServiceCollection serviceCollection, 
        T newValue) 
            where T : class
    {
        // As with the transient overload, only the first singleton registration of T is removed.
        var descriptorToReplace = serviceCollection.FirstOrDefault(s => s.ServiceType == typeof(T) && s.Lifetime == ServiceLifetime.Singleton);
        if (descriptorToReplace != null)
        {
            serviceCollection.Remove(descriptorToReplace);
        }
        serviceCollection.AddSingleton<T>(provider => newValue);
    }

    /// <summary>
    /// Registers or replaces a singleton services (created once)
    /// It accepts an InstanceName for this specific instance.
    /// This allows consumers for require or provide far more specific instances for components like Service 
    /// </summary>
    /// <typeparam name="T">The type of the service.</typeparam>
    /// <param name="serviceCollection">The service collection.</param>
    /// <param name="valueFactory">The delegate that is invoked in order to create the service.</param>
    /// <param name="nameOfInstance">The specific name of this instance.</param>
    public static void AddOrReplaceSingleton<T>(
        this IServiceCollection serviceCollection,
        Func<IServiceProvider, T> valueFactory,
        string nameOfInstance) 
            where T : class
    {
        foreach (var descriptorToReplace in serviceCollection.Where(s => s.ServiceType == typeof(INamedClass<T>) && s.Lifetime == ServiceLifetime.Singleton))
        {
            var namedClass = 
                descriptorToReplace.ImplementationInstance as INamedClass<T> 
                ?? descriptorToReplace.ImplementationFactory(null) as INamedClass<T>;
            if (namedClass.Name == nameOfInstance)
            {
                serviceCollection.Remove(descriptorToReplace);
                break;
            }
        }
        serviceCollection.AddSingleton<INamedClass<T>>(provider => new NamedClass<T>(() => valueFactory(provider), nameOfInstance));
    }
  
}
