using System;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Static class to enhance the functionalities of <see cref="IServiceLocator"/>.
    /// </summary>
    public static class ServiceLocatorExtensions
    {
        /// <summary>
        /// Gets the requested <typeparamref name="T"/> instance from service location.
        /// </summary>
        /// <typeparam name="T">Type of instance to resolve</typeparam>
        /// <param name="serviceLocator">Service locator instance</param>
        /// <returns>Instance of <typeparamref name="T"/>. If it cannot be resolved, <code>null</code> is returned.</returns>
        public static T TryResolve<T>(this IServiceLocator serviceLocator)
        {
            // Any exception from resolution is swallowed, so a missing registration and a failing
            // constructor look the same to the caller.
            try
            {
                return serviceLocator.GetInstance<T>();
            }
            catch (Exception)
            {
                // For value types this yields the type's default, such as 0, so it cannot be told
                // apart from a resolved default value.
                return default(T);
            }
        }
    }
}
