/*
 * Resolves named registrations by asking the provider for every INamedClass<T> and picking the one
 * whose Name matches. It then returns that wrapper's lazily created value. GetService returns null
 * when nothing matches; GetRequiredService throws instead.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.HearingInstrumentCore.Composition
{
    /// <summary>
    /// Offers extension methods for locating instances of a type registered in the composition root.
    /// </summary>
    public static class ServiceProviderExtensions
    {
        public static T GetService<T>(this IServiceProvider provider, string nameOfInstance)
            where T: class
        {
            // Every wrapper is built, but only the matched one's value factory runs.
            // SingleOrDefault throws if two registrations share the name.
            var namedClass = provider.GetServices<INamedClass<T>>().SingleOrDefault(x => x.Name == nameOfInstance);

            return namedClass != null
                ? namedClass.Instance.Value
                : default(T);
        }

        public static T GetRequiredService<T>(this IServiceProvider provider, string nameOfInstance) where T : class
        {
            var namedClass = provider.GetServices<INamedClass<T>>().SingleOrDefault(x => x.Name == nameOfInstance);
            if (namedClass != null)
                return namedClass.Instance.Value;
            // The message names both the instance and the full type.
            throw new InvalidOperationException($"Required named service '{nameOfInstance}' of type {typeof(T).FullName} was not registered in composition.");
        }

    }
}
