/*
 * Lets upper layers deal in transport parts. Outgoing parts are packed into one adaptation part
 * and sent as a single byte transfer. Incoming transfers reach the upper receiver only through the
 * private wrapper handed to the medium in ConnectAsync, which cuts each transfer back into
 * transport parts. Version, MTU, authentication, keep-alive and disconnect pass straight to the
 * medium.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// UTL adaptation layer over an <see cref="IUtlMedium"/>: packs the transport parts of one
/// adaptation part into one medium transfer and splits received transfers back into transport
/// parts.
/// </summary>
internal class UtlAdaptation : IUtlAdaptation
{
    /// <summary>
    /// Appended after the caller's version bytes in ConnectAsync; for example, caller bytes [3, 0]
    /// go out as [3, 0, 1, 2].
    /// </summary>
    private static readonly byte[] AdaptationVersion = [1, 2];
    private readonly IUtlMedium medium;
    private readonly ILogger logger;
    private bool disposed;

    public UtlAdaptation(IUtlMedium medium)
    {
        this.medium = medium ?? throw new ArgumentNullException(nameof(medium));
        // The logger may be null when no provider is set; its only use goes through ?.
        logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
    }

    public UtlVersion Version => medium.Version;

    public Task<int> AdaptationMtuAsync(int minimum = 0)
    {
        return medium.MediumAdaptationMtuAsync(minimum);
    }

    public Task<bool> ConnectAsync(IUtlPduReceiver<IList<TransportPart>> utlPduReceiver, byte[] versionNumbers)
    {
        // The transport gives its own version; the adaptation's (1.2, whose operations it speaks) follows it.
        return medium.ConnectAsync(new AdaptationPduReceiver(utlPduReceiver, logger), [.. versionNumbers, .. AdaptationVersion]);
    }

    public Task<bool> DisconnectAsync()
    {
        return medium.DisconnectAsync();
    }

    /// <summary>
    /// The parts are added in the given order, and isFinal is passed to the medium unchanged.
    /// </summary>
    public Task SendAsync(bool isFinal, params TransportPart[] transportParts)
    {
        var adaptationPart = new AdaptationPart();
        foreach (var transportPart in transportParts)
        {
            adaptationPart.Add(transportPart);
        }

        var data = new ByteBuffer();
        adaptationPart.Encode(data);
        return medium.SendAsync(data.ToArray(), isFinal);
    }

    public Task<bool> AuthenticateAsync()
    {
        return medium.AuthenticateAsync();
    }

    public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
    {
        return medium.SetKeepAlivePeriodAsync(keepAlivePeriod);
    }

    /// <summary>
    /// The flag makes repeated Dispose calls dispose the medium only once.
    /// </summary>
    public void Dispose()
    {
        if (!disposed)
        {
            medium.Dispose();
            disposed = true;
        }
    }

    private sealed class AdaptationPduReceiver : IUtlPduReceiver<byte[]>
    {
        private readonly IUtlPduReceiver<IList<TransportPart>> receiver;
        private readonly ILogger logger;

        public AdaptationPduReceiver(IUtlPduReceiver<IList<TransportPart>> receiver, ILogger logger)
        {
            this.receiver = receiver;
            this.logger = logger;
        }

        public void PduReceived(byte[] data)
        {
            // Parts are collected first, so the upper receiver gets either every part of the
            // transfer or an error, never a partial list.
            var parts = new List<TransportPart>();
            try
            {
                var buffer = new ByteBuffer(data);
                // Each Decode consumes one header plus its payload, so the loop walks back-to-back
                // parts until the transfer is used up; a part announcing more payload than remains
                // throws.
                while (buffer.Remaining > 0)
                {
                    parts.Add(TransportPart.Decode(buffer));
                }
            }
            catch (Exception e)
            {
                // The exception is logged and forwarded as an error instead of propagating into
                // the medium's receive path.
                logger?.Error("Failed decoding received transport parts.", e);
                receiver.ErrorOccurred(e);
                return;
            }

            receiver.PduReceived(parts);
        }

        public void ErrorOccurred(Exception exception)
        {
            receiver.ErrorOccurred(exception);
        }
    }
}
