using System;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Accessor for the instance of the IServiceLocator
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Null until SetLocatorProvider has run with a non-null provider, or again after it runs
        /// with null.
        /// </summary>
        public static IServiceLocator Current { get; private set; }

        public static bool IsLocationProviderSet
        {
            get
            {
                return Current != null;
            }
        }

        /// <summary>
        /// Sets the locator provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public static void SetLocatorProvider(Func<IServiceLocator> provider)
        {
            // The provider delegate is invoked once here, so Current keeps that one result rather
            // than calling the delegate on each access.
            if (provider != null)
            {
                Current = provider();
            }
            else
            {
                // Passing null clears the locator, and IsLocationProviderSet then returns false.
                Current = null;
            }
        }
    }
}
