using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Transport layer that sends message parts within TransportMtu.
    /// </summary>
    internal interface IUtlTransport : IDisposable
    {
        int TransportMtu { get; }
        UtlVersion Version { get; }

        /// <summary>
        /// Connect the UTL transport.
        /// </summary>
        /// <returns>True if the connection was successful, False otherwise</returns>
        Task<bool> ConnectAsync(IUtlPduReceiver<IList<MessagePart>> utlPduReceiver);

        /// <summary>
        /// Disconnect the UTL transport
        /// </summary>
        /// <returns>True if the disconnection was successful, False otherwise</returns>
        Task<bool> DisconnectAsync();

        /// <summary>
        /// Cancellation stops sending the parts that have not yet gone out.
        /// </summary>
        Task SendAsync(CancellationToken cancellationToken, IList<MessagePart> messageParts);

        /// <summary>
        /// Request encryption through the client.
        /// </summary>
        /// <returns>True if the authentication initiation is successful.</returns>
        Task<bool> AuthenticateAsync();

        /// <summary>
        /// Keep-alive at transport level.
        /// </summary>
        Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod);
    }
}
