namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Represents a put/get operation for requesting data from the remote device.
/// </summary>
internal class PutGetOperationUnifiedTransport : OperationUnifiedTransport
{
    /// <summary>
    /// The overhead in bytes of a put/get response on top of the read length.
    /// </summary>
    public const int PutGetResponseOverhead = 5;

    /// <summary>
    /// The overhead in bytes of a put/get request on top of the write length.
    /// </summary>
    public const int PutGetRequestWriteOverhead = 2;

    private const int HeaderLength = 2;
    private const int DefaultReadLength = 0;

    private int readLength;

    /// <summary>
    /// Gets the length of data to read in the response
    /// </summary>
    public int ReadLength
    {
        get
        {
            return readLength;
        }

        internal set
        {
            readLength = value;
        }
    }

    /// <summary>
    /// Gets the total length of data in the response including data + overhead.
    /// </summary>
    public int TotalReadLength => ReadLength + PutGetResponseOverhead;

    /// <summary>
    /// Gets or sets the data payload.
    /// </summary>
    public byte[] Data { get; set; }

    /// <summary>
    /// Gets the adaptation buffer (in bytes) free for a subsequent put/get request.
    /// </summary>
    public int AdaptationBufferFree { get; private set; }

    /// <summary>
    /// Gets the number of data available (readable) for a subsequent put/get request.
    /// </summary>
    public int DataAvailableForNextPutGet { get; private set; }

    /// <summary>
    /// Gets total payload length, including data, header and any response overhead.
    /// </summary>
    public int TotalPayloadLength => Data?.Length + HeaderLength ?? default;

    /// <summary>
    /// Initializes a new instance of the <see cref="PutGetOperationUnifiedTransport" /> class.
    /// </summary>
    public PutGetOperationUnifiedTransport() : base(AdaptationOperationCode.PutGet)
    {
        ReadLength = DefaultReadLength;
    }

    /// <summary>
    /// Appends the write operation's header and data payload to <paramref name="payload"/>.
    /// </summary>
    /// <param name="payload">Packet where payload is to be appended.</param>
    public void AppendPayload(ByteBuffer payload)
    {
        var header = CreateHeader(AdaptationOperationCode.PutGet, ReadLength);
        payload.AddUInt16(header);
        if (Data != null)
        {
            payload.AddBytes(Data);
        }
    }

    /// <summary>
    /// Extracts details from read response payload.
    /// </summary>
    /// <param name="data">Payload from the response.</param>
    public override ResponseStatus ExtractPayload(ByteBuffer data)
    {
        var result = base.ExtractPayload(data);
        if (!result.IsSuccess)
        {
            // A failed status throws, so the fields below are only updated from successful
            // responses.
            throw result.ToNinjagoException();
        }

        // Fields are read in order: buffer free, then data available, each 16 bits, then any
        // remaining bytes as data.
        AdaptationBufferFree = result.Data.GetUInt16();
        DataAvailableForNextPutGet = result.Data.GetUInt16();
        var remainingData = result.Data.Remaining;
        // Data is set to null rather than empty when nothing follows the two fields.
        Data = remainingData > 0 ? result.Data.GetRemainingBytes() : null;
        return result;
    }

    public void Clear()
    {
        Data = null;
        ReadLength = DefaultReadLength;
    }
}
