/*
 * Represents one fragment of a message and converts it to and from bytes. Every fragment starts
 * with a packed frame byte, an identifier and a service handle. Header and trailer fragments then
 * add a code byte and data fragments do not; the remaining bytes are payload. Decode reads back
 * exactly the layout that Encode writes.
 */
using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal class MessagePart
{
    /// <summary>
    /// Layout of the first byte: frame type in bits 7-6, message type in bits 5-4, flags in bits
    /// 3-2; Encode leaves bits 1-0 zero.
    /// </summary>
    internal const byte FrameTypeMask = 0xC0;
    internal const byte MessageTypeMask = 0x30;
    internal const byte FlagsMask = 0x0C;
    /// <summary>
    /// Frame byte, identifier and service handle.
    /// </summary>
    internal const byte DataFrameLength = 2 + 1;

    /// <summary>
    /// The data frame header plus the code byte carried by header and trailer frames.
    /// </summary>
    internal const byte HeaderFrameLength = 2 + 1 + 1;

    public FrameType FrameType { get; private set; }
    public MessageType MessageType { get; set; }
    public MessageFlags Flags { get; set; }

    public byte ServiceHandle { get; set; }
    public byte Identifier { get; set; }

    public bool IsSent { get; set; }

    public byte Code { get; set; }
    public byte[]? Payload { get; set; }

    /// <summary>
    /// With a payload of 10 bytes, a data part has Length 13 and a header part 14.
    /// </summary>
    public int Length => this.FrameType == FrameType.Data
        ? DataFrameLength + (this.Payload?.Length) ?? 0
        : HeaderFrameLength + (this.Payload?.Length) ?? 0;

    public ErrorId? ErrorId { get; set; }

    public MessagePart()
    {
    }

    public MessagePart(FrameType frameType, MessageType messageType, MessageFlags flags)
    {
        this.FrameType = frameType;
        this.MessageType = messageType;
        this.Flags = flags;
    }

    public void Encode(ByteBuffer data)
    {
        // Example: frame type 1, message type 2 and flags 3 give 0x40 | 0x20 | 0x0C = 0x6C.
        byte frameByte =
            (byte)(((byte)this.FrameType << 6) | ((byte)this.MessageType << 4) | ((byte)this.Flags << 2));
        data.AddByte(frameByte);
        data.AddByte(this.Identifier);
        data.AddByte(this.ServiceHandle);

        if (this.FrameType != FrameType.Data)
        {
            data.AddByte(this.Code);
        }

        if (this.Payload != null)
        {
            data.AddBytes(this.Payload);
        }
    }

    public void Decode(ByteBuffer pdu)
    {
        var frame = pdu.GetByte();

        this.FrameType = (FrameType)((frame & FrameTypeMask) >> 6);
        this.MessageType = (MessageType)((frame & MessageTypeMask) >> 4);
        this.Flags = (MessageFlags)((frame & FlagsMask) >> 2);
        this.Identifier = pdu.GetByte();
        this.ServiceHandle = pdu.GetByte();

        if (this.FrameType != FrameType.Data)
        {
            this.Code = pdu.GetByte();
        }

        // Every byte left in the buffer becomes payload, so pdu must hold exactly one fragment.
        this.Payload = pdu.GetBytes(pdu.Remaining);
    }

    public override string ToString()
    {
        // Frame type values outside the named cases throw ArgumentOutOfRangeException.
        return this.FrameType switch
        {
            FrameType.Header or FrameType.Trailer or FrameType.Invalid => $"FrameType: {this.FrameType}, " +
                                                                          $"MessageType: {this.MessageType}, " +
                                                                          $"MessageFlags: {this.Flags}, " +
                                                                          $"ServiceHandle: {this.ServiceHandle}, " +
                                                                          $"Identifier: {this.Identifier}, " +
                                                                          $"Code: {this.Code}, " +
                                                                          $" Payload: {string.Join(",", this.Payload ?? Array.Empty<byte>())}",
            FrameType.Data => $"FrameType: {this.FrameType}, " +
                              $"MessageType: {this.MessageType}, " +
                              $"MessageFlags: {this.Flags}, " +
                              $"ServiceHandle: {this.ServiceHandle}, " +
                              $"Identifier: {this.Identifier}, " +
                              $"Payload: {string.Join(",", this.Payload ?? Array.Empty<byte>())}",
            _ => throw new ArgumentOutOfRangeException()
        };
    }
}
