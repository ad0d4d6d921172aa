using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Adaptation layer over the medium that carries transport parts.
    /// </summary>
    internal interface IUtlAdaptation : IDisposable
    {
        UtlVersion Version { get; }

        /// <summary>
        /// Tries to Negotiates the ATT Maximum Transfer Unit (MTU) for Medium Level.
        /// </summary>
        /// <param name="minimum">Minimum acceptable MTU.</param>
        /// <returns>Returns negotiated Medium level MTU on success.</returns>
        Task<int> AdaptationMtuAsync(int minimum = 0);

        /// <summary>
        /// Connect to the connection medium  and client.
        /// </summary>
        /// <returns>True if the connection is successful.</returns>
        Task<bool> ConnectAsync(IUtlPduReceiver<IList<TransportPart>> utlPduReceiver, byte[] versionNumbers);

        /// <summary>
        /// Disconnect from the connection medium  and client.
        /// </summary>
        /// <returns>True if the disconnection is successful.</returns>
        Task<bool> DisconnectAsync();

        /// <summary>
        /// Sends the data to the connection medium.
        /// </summary>
        /// <param name="isFinal">Indicates if it is final.</param>
        /// <param name="transportParts">The transport parts to send.</param>
        /// <returns>Task for the async operation.</returns>
        Task SendAsync(bool isFinal, params TransportPart[] transportParts);

        /// <summary>
        ///  Request encryption through the connection medium. 
        /// </summary>
        /// <returns>True if the authentication initiation is successful.</returns>
        Task<bool> AuthenticateAsync();

        /// <summary>
        /// Passes the keep-alive period down to the layers below.
        /// </summary>
        Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod);
    }
}
