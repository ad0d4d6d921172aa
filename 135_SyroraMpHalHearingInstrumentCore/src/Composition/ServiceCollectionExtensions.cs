/*
 * Adds named registrations by wrapping each factory in a NamedClass<T> registered under
 * INamedClass<T>. This lets several instances of one type coexist and be told apart by name when
 * resolved. The replace variants remove a matching registration of the same lifetime before adding
 * the new one.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.HearingInstrumentCore.Composition
{
    /// <summary>
    /// Offers extension methods for adding named services to the IServiceCollection
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        public static void AddTransient<T>(this IServiceCollection serviceCollection, Func<IServiceProvider, T> valueFactory, string nameOfInstance)
        {
            // The outer lambda captures the provider. The value factory runs only when
            // Instance.Value of the resolved NamedClass is first read, so it runs once per
            // resolved wrapper.
            serviceCollection.AddTransient<INamedClass<T>>(provider => new NamedClass<T>(() => valueFactory(provider), nameOfInstance));
        }

        public static void AddSingleton<T>(this IServiceCollection serviceCollection, Func<IServiceProvider, T> valueFactory, string nameOfInstance)
        {
            // As a singleton, the provider builds one NamedClass, so its Lazy creates the value
            // once and that value is shared.
            serviceCollection.AddSingleton<INamedClass<T>>(provider => new NamedClass<T>(() => valueFactory(provider), nameOfInstance));
        }

        public static void AddOrReplaceTransient<T>(this IServiceCollection serviceCollection, T newValue) where T : class
        {
            // Only the first transient descriptor for T is removed. Registrations of T with other
            // lifetimes stay in place.
            var serviceDescriptor = serviceCollection.FirstOrDefault(s => s.ServiceType == typeof(T) && s.Lifetime == ServiceLifetime.Transient);
            if (serviceDescriptor != null)
            {
                serviceCollection.Remove(serviceDescriptor);
            }
            // The factory returns the same newValue object on every resolution, so no new instance
            // is created despite the transient lifetime.
            serviceCollection.AddTransient(provider => newValue);
        }

        public static void AddOrReplaceSingleton<T>(this IServiceCollection serviceCollection, T newValue) where T : class
        {  
            var serviceDescriptor = serviceCollection.FirstOrDefault(s => s.ServiceType == typeof(T) && s.Lifetime == ServiceLifetime.Singleton);
            if (serviceDescriptor != null)
            {
                serviceCollection.Remove(serviceDescriptor);
            }
            serviceCollection.AddSingleton(provider => newValue);
        }

        public static void AddOrReplaceTransient<T>(this IServiceCollection serviceCollection, Func<IServiceProvider, T> valueFactory, string nameOfInstance) where T : class
        {
            // This query is lazy, so it walks the collection while the loop may remove from it.
            // The break after Remove stops the walk before the change is hit.
            var serviceDescriptors = serviceCollection.Where(s => s.ServiceType == typeof(INamedClass<T>) && s.Lifetime == ServiceLifetime.Transient);
            foreach (var sd in serviceDescriptors)
            {
                // To read the name, the registered factory is called with a null provider. For
                // factories added by these methods, this only builds a NamedClass; the value
                // factory does not run.
                var inamedInstance = (sd.ImplementationInstance as INamedClass<T>) ?? sd.ImplementationFactory(null) as INamedClass<T>;
                // String == is an ordinal, case-sensitive match. Only the first match is removed.
                if (inamedInstance.Name == nameOfInstance)
                {
                    serviceCollection.Remove(sd);
                    break;
                }
            }
            // The new registration is added whether or not a match was found. With no match, this
            // behaves like the named AddTransient.
            serviceCollection.AddTransient<INamedClass<T>>(provider => new NamedClass<T>(() => valueFactory(provider), nameOfInstance));
        }

        public static void AddOrReplaceSingleton<T>(this IServiceCollection serviceCollection, Func<IServiceProvider, T> valueFactory, string nameOfInstance) where T : class
        {
            var serviceDescriptors = serviceCollection.Where(s => s.ServiceType == typeof(INamedClass<T>) && s.Lifetime == ServiceLifetime.Singleton);
            foreach (var sd in serviceDescriptors)
            {
                var inamedInstance = (sd.ImplementationInstance as INamedClass<T>) ?? sd.ImplementationFactory(null) as INamedClass<T>;
                if (inamedInstance.Name == nameOfInstance)
                {
                    serviceCollection.Remove(sd);
                    break;
                }
            }
            serviceCollection.AddSingleton<INamedClass<T>>(provider => new NamedClass<T>(() => valueFactory(provider), nameOfInstance));
        }
    }
}
