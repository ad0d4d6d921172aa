/*
 * Builds the adaptation-layer connect request and reads its reply. The request is a two-byte
 * header followed by the proposed MTU. The MTU in the reply is checked against a floor and
 * combined with the proposal into NegotiatedMaximumTransferUnit.
 */
using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal class ConnectOperationUnifiedTransport : OperationUnifiedTransport
{
    /// <summary>
    /// Smallest MTU the reply may carry; anything lower makes ExtractPayload throw.
    /// </summary>
    private const int MinimumAdaptationMtu = 17;
    private readonly int maximumTransferUnit;
    public const int HeaderLength = 4;
    private readonly string transportProtocol;

    public int NegotiatedMaximumTransferUnit { get; private set; }

    public ConnectOperationUnifiedTransport(int maximumTransferUnit, string transportProtocol = "PIF2")
        : base(AdaptationOperationCode.Connect)
    {
        this.ReadLength = 3;
        this.maximumTransferUnit = maximumTransferUnit;
        this.transportProtocol = transportProtocol;
    }

    public void AppendPayload(ByteBuffer payload)
    {
        ushort length;
        // For "SWD" the header length field is one less than ReadLength (2 instead of 3); every
        // other protocol uses 3.
        if (this.transportProtocol == "SWD")
        {
            length = CreateHeader(this.Code, this.ReadLength - 1);
        }
        else
        {
            length = CreateHeader(this.Code, this.ReadLength);
        }

        payload.AddUInt16(length);
        payload.AddUInt16(this.maximumTransferUnit);
    }

    public override ResponseStatus ExtractPayload(ByteBuffer data)
    {
        var responseStatus = base.ExtractPayload(data);

        if (responseStatus.IsSuccess)
        {
            // Read only when base.ExtractPayload reports success; this is the peer's two-byte MTU
            // that follows the status.
            int unifiedTransportLengthSpecificationStack1 = data.GetUInt16();

            if (unifiedTransportLengthSpecificationStack1 < MinimumAdaptationMtu)
            {
                throw new NinjagoException($"Exchange MTU returned: {unifiedTransportLengthSpecificationStack1} from the HI. Minimum allowed is : {MinimumAdaptationMtu}.");
            }

            // Takes the smaller side, e.g. a proposal of 247 and a reply of 185 give 185.
            this.NegotiatedMaximumTransferUnit = Math.Min(this.maximumTransferUnit, unifiedTransportLengthSpecificationStack1);
        }

        return responseStatus;
    }
}
