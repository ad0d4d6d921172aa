using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Provides an interface definition for a service locator to avoid direct dependencies on 3rd party IOC frameworks (i.e. Microsoft Unity)
    /// </summary>
    public interface IServiceLocator : IServiceProvider
    {
        /// <summary>
        /// Gets an Instance of the requested service type
        /// </summary>
        /// <typeparam name="T">Service type</typeparam>
        /// <returns>Instance of the requested service</returns>
        T GetInstance<T>();

        /// <summary>
        /// Gets an instance of the requested service type from the named service container
        /// </summary>
        /// <typeparam name="T">Service type</typeparam>
        /// <param name="serviceName">name of the service container</param>
        /// <returns>Instance of the requested service</returns>
        T GetInstance<T>(string serviceName);

        /// <summary>
        /// Gets all instances of the requested service type.
        /// </summary>
        /// <typeparam name="T">Service type</typeparam>
        /// <returns>Enumeration of the requested service instances. An empty list is returned if no instances are found</returns>
        IEnumerable<T> GetAllInstances<T>();

        /// <summary>
        /// Gets a value indicating whether this instance is diposed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is diposed; otherwise, <c>false</c>.
        /// </value>
        bool IsDisposed { get; }
    }
}
