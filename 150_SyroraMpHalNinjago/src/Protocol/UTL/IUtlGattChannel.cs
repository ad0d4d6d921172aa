using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// A GATT channel that carries UTL messages. It must be opened before sending.
    /// </summary>
    internal interface IUtlGattChannel : IDisposable
    {
        /// <summary>
        /// Opens a UTL channel.
        /// </summary>
        /// <param name="utlPduReceiver">The UTL PDU receiver that will receive incoming PDU's</param>
        /// <param name="allAvailableChannels">All available channels to open, defining the port range</param>
        /// <param name="lastKnownChannelStatus">Last known channel status used to determined the port</param>
        /// <returns>Task for the async operation.</returns>
        Task OpenChannelAsync(IUtlPduReceiver<byte[]> utlPduReceiver, IEnumerable<int> allAvailableChannels, IEnumerable<UtlChannelStatus> lastKnownChannelStatus);
    
        /// <summary>
        /// Closes an open UTL channel
        /// </summary>
        /// <returns>Task for the async operation.</returns>
        Task CloseChannelAsync();

        /// <summary>
        /// Sends a UTL message
        /// </summary>
        /// <param name="data">UTL message to send</param>
        /// <returns>Task for the async operation.</returns>
        Task SendUtlMessageAsync(byte[] data);

        /// <summary>
        /// Authenticate the UTL channel
        /// </summary>
        /// <returns>True if authentication was successful, false otherwise</returns>
        Task<bool> AuthenticateChannelAsync();

        /// <summary>
        /// Keep-alive for the open channel.
        /// </summary>
        Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod);
    }
}
