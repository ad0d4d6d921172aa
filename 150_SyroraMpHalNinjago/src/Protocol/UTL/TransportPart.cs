using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// One transport-layer fragment. Wire layout: a frame byte (frame type in bits 7-6, the
/// <see cref="TransportFlags"/> in bits 5-4, first-of-many in bit 3) and a two-byte payload length;
/// a first-of-many fragment adds the two-byte total length of the message, a control part adds its
/// operation code and identifier. The payload follows.
/// </summary>
internal class TransportPart
{
    private const byte FirstOfManyFlag = 0x08;
    private const int BaseHeaderLength = 3;

    public TransportPart(bool isFirst)
        : this(isFirst ? TransportFrameType.Data : TransportFrameType.DataContinuation)
    {
    }

    public TransportPart(TransportFrameType frameType)
    {
        FrameType = frameType;
    }

    public TransportFrameType FrameType { get; private set; }

    public TransportFlags Flags { get; set; }

    public byte OperationCode { get; set; }

    public byte Identifier { get; set; }

    public bool IsFirstOfMany { get; set; }

    public int TotalLength { get; set; }

    public byte[] Payload { get; set; } = Array.Empty<byte>();

    /// <summary>
    /// The message part this fragment carries data of; null for control parts and received parts.
    /// </summary>
    public MessagePart SourceMessagePart { get; set; }

    public int HeaderLength => BaseHeaderLength + (IsFirstOfMany ? 2 : 0) + (FrameType == TransportFrameType.Control ? 2 : 0);

    public int Length => HeaderLength + (Payload?.Length ?? 0);

    public void Encode(ByteBuffer data)
    {
        byte frameByte = (byte)(((byte)FrameType << 6) | (byte)Flags | (IsFirstOfMany ? FirstOfManyFlag : 0));
        data.AddByte(frameByte);
        data.AddUInt16((ushort)(Payload?.Length ?? 0));
        if (IsFirstOfMany)
        {
            data.AddUInt16((ushort)TotalLength);
        }

        if (FrameType == TransportFrameType.Control)
        {
            data.AddByte(OperationCode);
            data.AddByte(Identifier);
        }

        if (Payload != null)
        {
            data.AddBytes(Payload);
        }
    }

    public static TransportPart Decode(ByteBuffer data)
    {
        byte frameByte = data.GetByte();
        var part = new TransportPart((TransportFrameType)(frameByte >> 6))
        {
            Flags = (TransportFlags)(frameByte & (byte)(TransportFlags.Final | TransportFlags.Secure)),
            IsFirstOfMany = (frameByte & FirstOfManyFlag) != 0,
        };
        int payloadLength = data.GetUInt16();
        if (part.IsFirstOfMany)
        {
            part.TotalLength = data.GetUInt16();
        }

        if (part.FrameType == TransportFrameType.Control)
        {
            part.OperationCode = data.GetByte();
            part.Identifier = data.GetByte();
        }

        if (payloadLength > data.Remaining)
        {
            throw new NinjagoException(ErrorId.InstrumentCommunicationFailed, false,
                $"Transport part announces {payloadLength} payload bytes, only {data.Remaining} received.");
        }

        part.Payload = data.GetBytes(payloadLength);
        return part;
    }

    public override string ToString()
    {
        return $"FrameType: {FrameType}, Flags: {Flags}, FirstOfMany: {IsFirstOfMany}, TotalLength: {TotalLength}, " +
               $"OperationCode: {OperationCode}, Identifier: {Identifier}, Payload: {string.Join(",", Payload ?? Array.Empty<byte>())}";
    }
}
