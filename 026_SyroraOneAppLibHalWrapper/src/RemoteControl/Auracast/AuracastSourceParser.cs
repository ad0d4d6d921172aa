/*
 * Converts Auracast broadcast data between raw bytes and typed records. Subgroup metadata arrives
 * as base64 text, is decoded into length-type-value (LTV) items, and is mapped onto an
 * AuracastSubgroup; ConvertSubgroupToMetadata does the reverse for four fields. ParseBase walks a
 * Basic Audio Announcement through one ByteBuffer, reading fields strictly in order: the header,
 * then each subgroup, then each BIS inside it. All LTV blocks share ParseLtvItems, with a
 * per-block callback that turns each item into a BaseItem.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;
using System.Text;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast;

public sealed class AuracastSourceParser : IAuracastSourceParser
{
    /// <summary>
    /// A BASE payload may start with these two bytes; GetBaseBuffer skips them when present.
    /// </summary>
    private static readonly byte[] BasicAudioAnnouncementServiceUuid = [0x18, 0x51];

    /// <summary>
    /// Parses the Metadata from the CSIS service from HI for a source.
    /// The Metadata is encoded in base64. Decoding it will give you a list of LTV encoded values.
    /// The LTV encoded values are then parsed into a subgroup.
    /// </summary>
    public AuracastSubgroup ParseSubgroupMetadata(string metadata)
    {
        var buf = Convert.FromBase64String(metadata);
        var subgroup = ParseSubgroupMetadataToLtvSubgroup(buf);
        // Metadata-only subgroups have no codec or BIS data, so only the metadata getters are used
        // and the second constructor argument is null.
        return subgroup == null ? null : new AuracastSubgroup(subgroup.GetMetadataName(), null, subgroup.GetMetadataString(Metadata.Language), new AuracastStreamRating(subgroup.GetMetadataInt(Metadata.ParentalRating)), subgroup.GetMetadataBool(Metadata.AssistedListening));
    }

    public static string ConvertSubgroupToMetadata(AuracastSubgroup auracastSubgroup)
    {
        // Items are written in this order: language, parental rating, assisted listening, name.
        // Each item is a length byte, then a type byte, then the value, and the length counts the
        // type byte.
        var metadataList = new List<byte>();
        if (auracastSubgroup.Language != null)
        {
            // The length byte is fixed at 4 (type plus three value bytes), so it matches only a
            // language that encodes to three UTF-8 bytes, such as "eng".
            metadataList.AddRange([4, 4, .. Encoding.UTF8.GetBytes(auracastSubgroup.Language)]);
        }
        if (auracastSubgroup.ParentalRating?.Value != null)
        {
            metadataList.AddRange([2, 6, Convert.ToByte(auracastSubgroup.ParentalRating.Value)]);
        }

        if (auracastSubgroup.AssistedListening.HasValue)
        {
            // Convert.ToByte turns true into 1 and false into 0.
            metadataList.AddRange([2, 10, Convert.ToByte(auracastSubgroup.AssistedListening)]);
        }

        if (!string.IsNullOrWhiteSpace(auracastSubgroup.Name))
        {
            var nameBytes = Encoding.UTF8.GetBytes(auracastSubgroup.Name);
            // For example, the name "TV" becomes [3, 0x03, 'T', 'V'].
            var metadata = new List<byte>
            {
                (byte)(nameBytes.Length + 1),
                0x03
            };
            metadata.AddRange(nameBytes);
            metadataList.AddRange(metadata);
        }
        return Convert.ToBase64String(metadataList.ToArray());
    }

    private Subgroup ParseSubgroupMetadataToLtvSubgroup(byte[] subBuf)
    {
        if (subBuf == null)
        {
            return null;
        }
        var subInBuffer = new ByteBuffer(subBuf);
        // The whole decoded buffer is treated as one metadata LTV block.
        var dataInRemain = subInBuffer.PullMem(subInBuffer.Length);

        var codecMeta = ParseLtvItems(dataInRemain, ParseMetaLtvItem);

        return new Subgroup(-1, null, [], codecMeta, []);
    }

    private static List<BaseItem> ParseLtvItems(Memory<byte> data,
        Func<int, int, Memory<byte>, BaseItem> parser)
    {
        var models = new List<BaseItem>();

        var index = 0;
        while (index < data.Length)
        {
            var length = data.Span[index++];
            // A zero length, or a length longer than the bytes left after the length byte, ends
            // parsing; items already read are kept. For [3, 3, 0x54, 0x56], length 3 fits the 3
            // remaining bytes, giving type 3 and a two-byte value.
            if (length == 0 || length > data.Length - index)
            {
                break;
            }

            var len = length - 1;
            var type = data.Span[index++];

            var value = data.Slice(index, len);
            index += len;

            var model = parser(type, len, value);
            models.Add(model);
        }

        return models;
    }

    private static BaseItem ParseMetaLtvItem(int type,
        int len,
        Memory<byte> value)
    {
        // An undefined type gives a numeric enum name; the value is copied out of the shared
        // buffer.
        return new BaseItem((byte) type, ((Metadata) type).ToString(), value.ToArray());
    }

    public static BroadcastAudioSourceEndpoint ParseBase(byte[] baseBuf)
    {
        if (baseBuf == null)
        {
            return null;
        }

        // Field widths are passed to PullInt in wire order. Reordering these calls would misread
        // every later field.
        var buffer = GetBaseBuffer(baseBuf);
        var presentationDelay = buffer.PullInt(3);
        var subGroupCount = buffer.PullInt(1);
        var subgroups = new List<Subgroup>();
        for (var i = 0; i < subGroupCount; i++)
        {
            subgroups.Add(ParseSubgroup(buffer));
        }

        // Value keeps the caller's full buffer, including any skipped prefix.
        return new BroadcastAudioSourceEndpoint(AuracastLtvTypes.BroadcastAudioSourceEndpoint,
            baseBuf,
            presentationDelay,
            subGroupCount,
            subgroups);
    }

    private static ByteBuffer GetBaseBuffer(byte[] baseBuf)
    {
        if (baseBuf.AsSpan().StartsWith(BasicAudioAnnouncementServiceUuid))
        {
            return new ByteBuffer(baseBuf.AsMemory(2..));
        }

        return new ByteBuffer(baseBuf);
    }

    private static Subgroup ParseSubgroup(ByteBuffer byteBuffer)
    {
        var bisCount = byteBuffer.PullInt(1);
        // The codec id is read as 1, 2 and 2 bytes. These are followed by two length-prefixed LTV
        // blocks, codec configuration and then metadata.
        var codecId = new CodecId(byteBuffer.PullInt(1), byteBuffer.PullInt(2), byteBuffer.PullInt(2));
        var dataInRemain = byteBuffer.PullMem(byteBuffer.PullInt(1));
        var codecData = ParseLtvItems(dataInRemain, ParseCodecConfLTVItem);

        dataInRemain = byteBuffer.PullMem(byteBuffer.PullInt(1));
        var codecMeta = ParseLtvItems(dataInRemain, ParseMetaLtvItem);

        var bisEntries = new List<BisEntry>();
        // BIS entries follow both blocks in the same buffer, so they must be read last.
        for (var i = 0; i < bisCount; i++)
        {
            bisEntries.Add(ParseBis(byteBuffer));
        }

        return new Subgroup(bisCount, codecId, codecData, codecMeta, bisEntries);
    }

    private static BisEntry ParseBis(ByteBuffer byteBuffer)
    {
        var bisIndex = byteBuffer.PullInt(1);

        var dataInRemain = byteBuffer.PullMem(byteBuffer.PullInt(1));

        var codecData = ParseLtvItems(dataInRemain, ParseCodecConfLTVItem);
        return new BisEntry(bisIndex, codecData);
    }

    /// <summary>
    /// Indexed by the raw codec-configuration value byte; for example, index 8 gives 48000, and
    /// index 0 gives -1.
    /// </summary>
    private static readonly int[] SampleRates =
    [
        -1, // invalid value, reserved value
        8000,
        11025,
        16000,
        22050,
        24000,
        32000,
        44100,
        48000,
        88200,
        96000,
        176400,
        192000,
        384000
    ];

    private static readonly double[] FrameDurations =
    [
        7.5, 10
    ];

    private static BaseItem ParseCodecConfLTVItem(int type,
        int len,
        Memory<byte> value)
    {
        // Only the first value byte is used as an index. An empty value gives -1, which matches no
        // case and yields an empty array.
        var index = value.Length > 0 ? GetIntAt(value, 0, 1) : -1;
        var codecValue = type switch
        {
            1 when index >= 0 && index < SampleRates.Length => BitConverter.GetBytes(SampleRates[index]),
            2 when index >= 0 && index < FrameDurations.Length => BitConverter.GetBytes(FrameDurations[index]),
            _ => Array.Empty<byte>()
        };

        return new BaseItem((byte) type, ((CodecConfiguration) type).ToString(), codecValue);
    }

    private static int GetIntAt(Memory<byte> data, int offset, int bytes)
    {
        var value = 0;
        for (var i = 0; i < bytes; i++)
        {
            // Bytes are combined little-endian; the only callers read a single byte.
            value |= data.Span[offset + i] << (8 * i);
        }

        return value;
    }
}
