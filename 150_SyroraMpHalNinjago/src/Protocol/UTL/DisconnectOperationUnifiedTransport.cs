/*
 * Builds the adaptation-layer disconnect request: a two-byte header with no body, whose length
 * field is 1, or 0 when the transport protocol is "SWD".
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal class DisconnectOperationUnifiedTransport : OperationUnifiedTransport
{
    public const int HeaderLength = 2;
    private readonly string transportProtocol;

    public DisconnectOperationUnifiedTransport(string transportProtocol = "PIF2")
        : base(AdaptationOperationCode.Disconnect)
    {
        this.ReadLength = 1;
        this.transportProtocol = transportProtocol;
    }

    public void AppendPayload(ByteBuffer payload)
    {
        ushort length;
        if (this.transportProtocol == "SWD")
        {
            length = CreateHeader(this.Code, this.ReadLength - 1);
        }
        else
        {
            length = CreateHeader(this.Code, this.ReadLength);
        }

        payload.AddUInt16(length);
    }
}
