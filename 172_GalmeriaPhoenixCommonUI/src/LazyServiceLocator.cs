/*
 * Wraps ServiceLocator lookups in Lazy objects. Constraints use these to get IInputConverter
 * instances when nothing is injected.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    internal static class LazyServiceLocator
    {
        public static Lazy<T> GetInstance<T>()
        {
            // Resolution waits until Value is first read. If no location provider is set by then,
            // the result is the type's default, which is null for interfaces.
            return new Lazy<T>(() => ServiceLocator.IsLocationProviderSet
                ? ServiceLocator.Current.GetInstance<T>()
                : default);
        }

        [Obsolete("Please use Constructor Injection and attribute -- for example 'Lazy<IService>[] services'")]
        public static Lazy<T>[] GetAllInstances<T>()
        {
            // Resolves every instance at once and wraps the finished objects. With no current
            // locator the result is an empty array, so Constraint.Convert then leaves every
            // character unchanged.
            return ServiceLocator.Current?.GetAllInstances<T>()
                .Select(v => new Lazy<T>(() => v))
                .ToArray()
                ?? Array.Empty<Lazy<T>>();
        }
    }
}
