using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Channel level UTL service. EnsureOpenChannelAsync opens a channel only if none is open.
    /// </summary>
    public interface IUtlService : IDisposable
    {
        Task SendAsync(byte[] data);
        Task DisconnectAsync();
        Task EnsureOpenChannelAsync(IUtlPduReceiver<byte[]> utlPduReceiver, int maxNumberOfChannels, IEnumerable<UtlChannelStatus> lastKnownChannelStatus);

        /// <summary>
        /// Request encryption through the connection medium.
        /// </summary>
        /// <returns>True if the authentication initiation is successful.</returns>
        Task<bool> AuthenticateAsync();

        /// <summary>
        /// Keep-alive for the service channel.
        /// </summary>
        Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod);
    }
}
