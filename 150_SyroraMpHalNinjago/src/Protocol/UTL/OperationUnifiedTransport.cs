using System;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Abstract base class for unified transport operations, which are used to transmit data between the UTL and the remote device.
/// </summary>
/// <param name="code">Code for the concrete operation</param>
internal abstract class OperationUnifiedTransport(AdaptationOperationCode code)
{
    /// <summary>
    /// The header packs the operation code in the top 4 bits and the length in the low 12 bits.
    /// </summary>
    private const int OperationCodeFieldBitPosition = 12;
    /// <summary>
    /// The largest value that fits in 12 bits; longer lengths would overflow into the code field.
    /// </summary>
    private const int MaxPayloadLength = 4095;

    internal int ReadLength { get; set; }

    /// <summary>
    /// Gets the Adaptation operation code.
    /// </summary>
    public AdaptationOperationCode Code { get; } = code;

    /// <summary>
    /// Creates a header for the unified transport payload.
    /// </summary>
    /// <returns>The constructed header as ushort value.</returns>
    protected ushort CreateHeader(AdaptationOperationCode operationCode, int length)
    {
        if (length > MaxPayloadLength)
        {
            throw new ArgumentOutOfRangeException(nameof(length),
                $@"Must not be larger than: {MaxPayloadLength}, actual: {length}.");
        }

        var opCodeInt = (int)operationCode;
        // Example: code 1 with length 10 gives 10 + 4096 = 4106 (0x100A). A negative length is not
        // rejected and would corrupt the code bits.
        var headerRaw = length + (opCodeInt << OperationCodeFieldBitPosition);
        return (ushort)headerRaw;
    }

    /// <summary>
    /// Internal method to parse response payload.
    /// </summary>
    public virtual ResponseStatus ExtractPayload(ByteBuffer data)
    {
        return new ResponseStatus(data);
    }
}
