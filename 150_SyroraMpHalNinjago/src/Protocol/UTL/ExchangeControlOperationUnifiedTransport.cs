/*
 * Creates the transport control frame that proposes a maximum buffer size and validates the peer's
 * reply. The request carries the size as a 16-bit value. The reply's three-byte payload holds the
 * granted size in its first two bytes and a status in the third. CheckOperationStatus returns the
 * granted size, or 64 when the status reports failure.
 */
using System;
using System.Linq;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal class ExchangeControlOperationUnifiedTransport
{
    private const int LowerLimitBufferSize = 11;
    private const int UpperLimitBufferSize = 65535;

    private readonly ILogger? logger;

    public ExchangeControlOperationUnifiedTransport()
    {
        this.logger = LoggerProvider.Instance?.GetLogger(this.GetType().FullName);
    }

    public TransportPart Create(int bufferSize)
    {
        // Accepted sizes run from 11 to 65535 inclusive; 65535 is the largest value that fits the
        // 16-bit payload.
        if (bufferSize < LowerLimitBufferSize || bufferSize > UpperLimitBufferSize)
        {
            throw new ArgumentException($"Must be larger than {LowerLimitBufferSize} and less than {UpperLimitBufferSize + 1}");
        }

        // Sent as a single final control part with identifier 1.
        var controlTransportPart = new TransportPart(TransportFrameType.Control)
        {
            Flags = TransportFlags.Final,
            OperationCode = (byte)TransportOperationCode.NegotiateMaximumTransferUnitRequest,
            Identifier = 1,
            IsFirstOfMany = false,
            Payload = ByteBuffer.FromUInt16(Convert.ToUInt16(bufferSize)),
        };

        return controlTransportPart;
    }

    public int CheckOperationStatus(TransportPart controlTransportPart)
    {
        ArgumentNullException.ThrowIfNull(controlTransportPart, nameof(controlTransportPart));

        if (controlTransportPart.FrameType != TransportFrameType.Control)
        {
            throw new ArgumentException($"Must be of frame-type: {Enum.GetName(typeof(TransportFrameType), TransportFrameType.Control)}, actual: {Enum.GetName(typeof(TransportFrameType), controlTransportPart.FrameType)}.");
        }

        if (controlTransportPart.OperationCode != (byte)TransportOperationCode.NegotiateMaximumTransferUnitResponse)
        {
            throw new ArgumentException($"Must be of operation-type: {Enum.GetName(typeof(TransportOperationCode), TransportOperationCode.NegotiateMaximumTransferUnitResponse)}, actual: {Enum.GetName(typeof(TransportOperationCode), controlTransportPart.OperationCode)}.");
        }

        if (controlTransportPart.Payload == null)
        {
            throw new ArgumentException("Control transport type payload must not be null.");
        }

        if (controlTransportPart.Payload.Length != 3)
        {
            throw new ArgumentException($"Control transport type payload must be 3 octets, actual: {controlTransportPart.Payload.Length} : {string.Join(", ", controlTransportPart.Payload.Select(p => p.ToString()))}.");
        }

        // The status sits at offset 2, after the two-byte size, and is read first to decide
        // whether the size counts.
        var payloadReader = new ByteBuffer(controlTransportPart.Payload) { Position = 2 };
        var responseStatus = new ResponseStatus(payloadReader);
        // Returned when the peer reports failure; that case is only logged, not thrown.
        int maxBufferSize = 64;

        if (responseStatus.IsSuccess)
        {
            payloadReader.Position = 0;
            // Example: a reply granting 185 with a success status returns 185, while a granted
            // size below 11 throws.
            maxBufferSize = payloadReader.GetUInt16();

            if (maxBufferSize < LowerLimitBufferSize)
            {
                throw new ArgumentException($"Control transport type buffer size must not be less than {LowerLimitBufferSize}, actual: {maxBufferSize}.");
            }
        }
        else
        {
            this.logger?.Error($"Failed exchanging Transport MTU. {responseStatus}");
        }

        return maxBufferSize;
    }
}
