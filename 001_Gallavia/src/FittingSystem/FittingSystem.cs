using System;
using System.Net;

namespace Gallavia.FittingSystem
{
    /// <summary>
    /// The central factory for Gallavia's fitting system
    /// </summary>
    public abstract class FittingSystem
    {
        /// <summary>
        /// Create a <see cref="IFittingSystem"/> object 
        /// </summary>
        /// <param name="ipAddress">IP address of the server</param>
        /// <param name="port">Port used by the server</param>
        /// <param name="apiKey"><see cref="String"/> Your Server-side API Key this is required when an API _apiKey=1 is found in the Gallavia Server's ini file.</param>
        public static IFittingSystem getFittingSystem(IPAddress ipAddress, int port, String apiKey)
        {
            // This is the only public way to build a fitting system. It creates the service
            // without connecting; call getServerInfo to contact the server.
            return new FittingService(ipAddress, port, apiKey);
        }
    }
}
