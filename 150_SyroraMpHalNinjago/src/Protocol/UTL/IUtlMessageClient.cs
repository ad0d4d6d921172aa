using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// This interface allows you to connect to an instrument and exchange UTL messages
    /// </summary>
    public interface IUtlMessageClient : IDisposable
    {
        /// <summary>
        /// Raised for unsolicited event messages, apart from SendReceiveAsync replies.
        /// </summary>
        event EventHandler<UtlEventReceivedEventArgs> EventDataReceived;

        /// <summary>
        /// Gets or sets the timeout duration for service responses of send-receive messages (response messages with no sequence number)
        /// (Default is 1000 ms)
        ///
        /// This property has no effect for sequence number based messages. Use the TransportProtocol class (located in the Syrora.MpHal.Ninjago.Protocol.Transport.TransportProtocol namespace)
        /// if sequence number based messages need a "receive timeout.
        ///
        /// Note that not in all cases that the send time has left can be subtracted from the receive timeout to simulate a correct receive timeout. 
        /// SendReceiveAsync generates messages per instrument channel depending on the amount of bytes send. If the set of messages exceeds instrument target
        /// receive capability, multiple messages will be generated and sent so you have to adjust for this manually.
        /// </summary>
        TimeSpan ServiceResponseTimeout { get; set; }

        /// <summary>
        /// Connection state. Sending while disconnected is not supported.
        /// </summary>
        bool IsConnected { get; }
        UtlVersion Version { get; }

        /// <summary>
        /// Connect the UTL message client to the detected device
        /// </summary>
        /// <returns>True if the connection was successful, False otherwise</returns>
        Task<bool> ConnectAsync();

        /// <summary>
        /// Disconnect the UTL message client
        /// </summary>
        /// <returns>True if the disconnection was successful, False otherwise</returns>
        Task<bool> DisconnectAsync();

        /// <summary>
        /// Sends UTL messages
        /// messages can be any of UtlMessageService, UtlMessageEvent, UtlMessageMetadata, 
        ///            UtlMessageToolTransfer, or UtlMessageToolTransferContinuation. 
        /// if you only send a UtlMessageService, then only UtlMessageService types can only be received. 
        /// </summary>
        /// <param name="messages">The messages to send</param>
        Task SendAsync(CancellationToken cancellationToken, params UtlMessage[] messages);

        /// <summary>
        /// Sends UTL messages and waits for responses. Response messages must contain the same message counter values 
        /// (UtlMessageService, UtlMessageEvent, UtlMessageMetadata, UtlMessageToolTransfer, 
        /// UtlMessageToolTransferContinuation) 
        /// </summary>
        /// <param name="messages">UTL messages to send
        /// messages can be any of UtlMessageService, UtlMessageEvent, UtlMessageMetadata, 
        ///            UtlMessageToolTransfer, or UtlMessageToolTransferContinuation. 
        /// if you only send a UtlMessageService, then only UtlMessageService types can only be received. 
        /// </param>
        /// <returns>UTL messages received</returns>
        Task<IList<UtlMessage>> SendReceiveAsync(CancellationToken cancellationToken, params UtlMessage[] messages);

        /// <summary>
        /// ReceiveAsync waits with no time limit. TryReceiveAsync stops after the given timeout.
        /// </summary>
        Task<UtlMessage[]> ReceiveAsync();
        Task<UtlMessage[]> TryReceiveAsync(TimeSpan timeout);

        /// <summary>
        /// Request encryption through the client.
        /// </summary>
        /// <returns>True if the authentication initiation is successful.</returns>
        Task<bool> AuthenticateAsync();

        /// <summary>
        /// Set the keep alive period part of the HiData Transport protocol implementation
        /// </summary>
        /// <param name="keepAlivePeriod"></param>
        /// <returns></returns>
        Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod);
    }
}
