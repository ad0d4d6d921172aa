/*
 * Sits between message parts and the UTL adaptation layer. Outgoing message parts are split by an
 * AdaptationScheduler into adaptation-sized groups of transport parts, which are sent one group at
 * a time. Incoming transport parts are reassembled into message parts and pushed to the receiver
 * given to ConnectAsync. The first send after construction or disconnect carries a control part
 * that requests a transport MTU, and the matching control reply sets TransportMtu. A nested
 * receiver class routes adaptation callbacks back into this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// The primary class for the layer above UTL Adaptation protocol.
/// Abstracts the transport protocol into higher level operations.
/// </summary>
internal class UtlTransport : IUtlTransport
{
    private const byte MajorVersion = 1;
    private const byte MinorVersion = 0;
    private const int DefaultTransportMtu = 64;
    /// <summary>
    /// The largest transport MTU this side requests or accepts, 65535.
    /// </summary>
    private const int MaxTransportMtu = UInt16.MaxValue;
    private readonly IUtlAdaptation adaptation;
    private IUtlPduReceiver<IList<MessagePart>> utlPduReceiver;
    /// <summary>
    /// Set once a control reply is accepted; any later control part is only logged.
    /// </summary>
    private TransportPart exchangeTransportMtuResponse;
    /// <summary>
    /// Collects data and continuation parts until a final part completes one message.
    /// </summary>
    private TransportSequence receivedTransportSequence;
    private bool disposed;
    private readonly ILogger logger;

    public UtlVersion Version => adaptation.Version;

    /// <summary>
    /// Stays at 64 until the MTU exchange completes.
    /// </summary>
    public int TransportMtu { get; private set; } = DefaultTransportMtu;

    /// <summary>
    /// Created by the first SendAsync, and its presence marks the exchange as started.
    /// DisconnectAsync clears it, so the next connection negotiates again.
    /// </summary>
    private ExchangeControlOperationUnifiedTransport exchangeTransportMtuRequest;

    public UtlTransport(IUtlAdaptation utlAdaptation)
    {
        adaptation = utlAdaptation;
        logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
    }

    public virtual Task<bool> ConnectAsync(IUtlPduReceiver<IList<MessagePart>> utlPduReceiver)
    {
        this.utlPduReceiver = utlPduReceiver;
        // Adaptation PDUs reach HandlePushedTransportParts through TransportPduReceiver.
        return adaptation.ConnectAsync(new TransportPduReceiver(this), new byte[] { MajorVersion, MinorVersion });
    }

    public async Task<bool> DisconnectAsync()
    {
        bool isDisconnected = await adaptation.DisconnectAsync().ConfigureAwait(false);
        if (isDisconnected)
        {
            receivedTransportSequence?.Clear();
            utlPduReceiver = null;
        }

        // These are cleared even when disconnect fails, so the next send restarts the MTU
        // exchange.
        exchangeTransportMtuResponse = null;
        exchangeTransportMtuRequest = null;
        return isDisconnected;
    }

    public async Task SendAsync(CancellationToken cancellationToken, IList<MessagePart> messageParts)
    {
        MessagePart previousMessagePart = null;
        AdaptationScheduler adaptationScheduler = new AdaptationScheduler(messageParts, adaptation.AdaptationMtuAsync);

        if (exchangeTransportMtuRequest == null)
        {
            exchangeTransportMtuRequest = new ExchangeControlOperationUnifiedTransport();
            logger?.Debug(() => $"TMTU not exchanged, adding prelude to Adaptation scheduling, " +
                                $"requesting size: {MaxTransportMtu}.");
            TransportPart transportPart = exchangeTransportMtuRequest.Create(MaxTransportMtu);
            adaptationScheduler.AddPrelude(transportPart);
        }

        foreach (AdaptationPart adaptationPart in adaptationScheduler.Schedule(cancellationToken))
        {
            TransportPart[] transportParts = adaptationPart.ToArray();

            logger?.Debug(() => string.Join(Environment.NewLine, transportParts.Select(t => t.ToString())));

            try
            {
                await adaptation.SendAsync(adaptationScheduler.IsFinal, transportParts).ConfigureAwait(false);

                // The above line indicates a complete message part has been sent.
                // This will update the IsSent status on all TransportParts that is
                // a source to a message part.
                foreach (TransportPart transportPart in transportParts)
                {
                    MessagePart messagePart = transportPart.SourceMessagePart;

                    if (messagePart == null)
                    {
                        // TransportPart has no references to a source MessagePart
                        continue;
                    }

                    // A message part is marked sent once a later group begins a different part, or
                    // when a final group goes out. This keeps a part that spans groups unsent
                    // until its last piece is sent. For example, parts A,A and then A,B as the
                    // final group mark A sent on reaching B, and then B as final.
                    if (previousMessagePart == null)
                    {
                        previousMessagePart = messagePart;
                    }
                    else if (messagePart != previousMessagePart)
                    {
                        previousMessagePart.IsSent = true;
                        previousMessagePart = messagePart;
                    }

                    if (adaptationScheduler.IsFinal)
                    {
                        messagePart.IsSent = true;
                    }
                }
            } catch (NinjagoException ne)
            {
                // On a send error, every message part in the failed group gets the error id, and
                // the exception then propagates.
                foreach (MessagePart messagePart in transportParts
                             .Where(transportPart => transportPart.SourceMessagePart != null)
                             .Select(transportPart => transportPart.SourceMessagePart))
                {
                    messagePart.ErrorId = ne.CommunicationErrorId;
                }

                throw;
            }
        }
    }

    private IList<MessagePart> ProcessTransportParts(IList<TransportPart> data)
    {
        if (receivedTransportSequence == null)
        {
            receivedTransportSequence = new TransportSequence();
        }

        List<MessagePart> receivedMessageParts = new List<MessagePart>();

        foreach (TransportPart transportPart in data)
        {
            // Handle the inline transport MTU negotiation
            if (transportPart.FrameType == TransportFrameType.Control)
            {
                // A control part is accepted only while a request is outstanding and no reply has
                // arrived yet; otherwise it is logged and dropped.
                if (exchangeTransportMtuResponse != null || exchangeTransportMtuRequest == null)
                {
                    logger?.Warn(() => $"Unexpected control transport-part: {transportPart}.\r\n" +
                                       $"Expected transport type of {TransportFrameType.Data} or {TransportFrameType.DataContinuation}.");
                }
                else
                {
                    int transportMtu = exchangeTransportMtuRequest.CheckOperationStatus(transportPart);
                    // Clamped to 65535 in case the device grants more.
                    TransportMtu = Math.Min(MaxTransportMtu, transportMtu);
                    logger?.Debug(() => $"Exchanged Transport MTU, agreed size: {transportMtu}.");
                    exchangeTransportMtuResponse = transportPart;
                }
            }
            else
            {
                receivedTransportSequence.AddPart(transportPart);
                logger?.Debug(() => $"{transportPart}");

                // A final sequence is decoded into one message part, and a new sequence starts for
                // the next message.
                if (receivedTransportSequence.Final)
                {
                    MessagePart messagePart = new MessagePart();
                    messagePart.Decode(receivedTransportSequence.GetPayload());
                    receivedMessageParts.Add(messagePart);
                    receivedTransportSequence = new TransportSequence();
                }
            }
        }

        return receivedMessageParts;
    }

    private void HandlePushedTransportParts(IList<TransportPart> message)
    {
        IList<MessagePart> messageParts = ProcessTransportParts(message);

        // Only non-empty results are pushed, so a batch holding just the control reply or partial
        // sequences causes no callback.
        if (messageParts.Count > 0)
        {
            utlPduReceiver?.PduReceived(messageParts);
        }
    }

    public Task<bool> AuthenticateAsync()
    {
        return adaptation.AuthenticateAsync();
    }

    public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
    {
        return adaptation.SetKeepAlivePeriodAsync(keepAlivePeriod);
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
        if (!disposed & disposing)
        {
            adaptation?.Dispose();
        }

        disposed = true;
    }

    private class TransportPduReceiver : IUtlPduReceiver<IList<TransportPart>>
    {
        private readonly UtlTransport utlTransport;

        public TransportPduReceiver(UtlTransport utlTransport)
        {
            this.utlTransport = utlTransport;
        }

        public void PduReceived(IList<TransportPart> data)
        {
            utlTransport.HandlePushedTransportParts(data);
        }

        public void ErrorOccurred(Exception exception)
        {
            // An error after DisconnectAsync cleared utlPduReceiver is not forwarded.
            utlTransport.utlPduReceiver?.ErrorOccurred(exception);
        }
    }
}
