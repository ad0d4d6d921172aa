/*
 * Splits a one-byte UTL reply status into group and detail, and builds such bytes from the typed
 * detail enums. A status read from a ByteBuffer keeps that buffer so the reply body can be read
 * after it. A failed status becomes a NinjagoException carrying the ToString text.
 */
using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// UTL response status byte: the <see cref="ResponseGroup"/> in the top three bits and the detail
/// in the low five bits, written "group.detail" (2.0 is OK).
/// </summary>
internal class ResponseStatus
{
    private const int GroupShift = 5;
    private const byte DetailMask = 0x1F;

    public ResponseStatus(byte code)
    {
        Code = code;
    }

    /// <summary>
    /// Reads the status byte; <see cref="Data"/> is the same buffer, positioned at what follows.
    /// </summary>
    public ResponseStatus(ByteBuffer data)
        : this(data.GetByte())
    {
        Data = data;
    }

    /// <summary>
    /// With the byte-only constructor, Data stays an empty buffer rather than null.
    /// </summary>
    public ByteBuffer Data { get; } = new ByteBuffer();

    public byte Code { get; }

    /// <summary>
    /// Example: code 0x44 shifted right by five gives group 2, and masking with 0x1F gives detail
    /// 4.
    /// </summary>
    public ResponseGroup Group => (ResponseGroup)(Code >> GroupShift);

    public byte Detail => (byte)(Code & DetailMask);

    public bool IsSuccess => Group == ResponseGroup.Success;

    public bool IsContextSpecific => Group is ResponseGroup.ClientErrorContextSpecific or ResponseGroup.ServerErrorContextSpecific;

    public static byte CreateCode(SuccessDetail detail) => CreateCode(ResponseGroup.Success, (byte)detail);

    public static byte CreateCode(ClientErrorDetail detail) => CreateCode(ResponseGroup.ClientError, (byte)detail);

    public static byte CreateCode(ServerErrorDetail detail) => CreateCode(ResponseGroup.ServerError, (byte)detail);

    /// <summary>
    /// The detail is masked to five bits so it cannot spill into the group bits; a detail of 0x25
    /// keeps only 5.
    /// </summary>
    private static byte CreateCode(ResponseGroup group, byte detail) => (byte)(((byte)group << GroupShift) | (detail & DetailMask));

    public NinjagoException ToNinjagoException()
    {
        // Both client-error groups map to the client error id; every other group, server errors
        // included, maps to a failed instrument operation.
        ErrorId errorId = Group is ResponseGroup.ClientError or ResponseGroup.ClientErrorContextSpecific
            ? ErrorId.UtlClientError
            : ErrorId.InstrumentOperationFailed;
        return new NinjagoException(errorId, false, ToString());
    }

    public override string ToString()
    {
        // Only the three plain groups have detail enums; a detail outside its enum, or any other
        // group, is shown as its number.
        string detailName = Group switch
        {
            ResponseGroup.Success => Enum.IsDefined(typeof(SuccessDetail), (int)Detail) ? ((SuccessDetail)Detail).ToString() : Detail.ToString(),
            ResponseGroup.ClientError => Enum.IsDefined(typeof(ClientErrorDetail), (int)Detail) ? ((ClientErrorDetail)Detail).ToString() : Detail.ToString(),
            ResponseGroup.ServerError => Enum.IsDefined(typeof(ServerErrorDetail), (int)Detail) ? ((ServerErrorDetail)Detail).ToString() : Detail.ToString(),
            _ => Detail.ToString(),
        };
        return $"Status {(int)Group}.{Detail} ({Group}, {detailName})";
    }
}
