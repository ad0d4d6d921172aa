using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Reassembles the payload of one message from its received data fragments; complete once a
/// fragment flagged <see cref="TransportFlags.Final"/> has been added.
/// </summary>
internal class TransportSequence
{
    private readonly List<byte> payload = new();

    public bool Final { get; private set; }

    public void AddPart(TransportPart part)
    {
        if (part.FrameType == TransportFrameType.Data)
        {
            // A new first fragment starts the message over.
            payload.Clear();
        }

        payload.AddRange(part.Payload);
        Final = (part.Flags & TransportFlags.Final) != 0;
    }

    public ByteBuffer GetPayload()
    {
        return new ByteBuffer(payload);
    }

    public void Clear()
    {
        payload.Clear();
        Final = false;
    }
}
