/*
 * Converts an AuracastSource to and from a flat sequence of length-type-value items. Decode walks
 * the bytes with ByteBuffer into LtvItems and keeps only items whose type has a validator and
 * whose value length fits. It then builds the source, parsing the Base item into subgroups. Encode
 * flattens the source's address, advertiser SID, broadcast id and code, plus one subgroup's
 * fields, into items and serializes them. The validator table is built once in the constructor and
 * is read only while decoding.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public sealed class LtvEncoding : ILtvEncoding
{
    /// <summary>
    /// Maps each accepted item type to a check on its value length; types missing from this table
    /// are dropped on decode.
    /// </summary>
    private readonly Dictionary<AuracastLtvTypes, Func<LtvItem, bool>> _validators;
    private IAppLogger<LtvEncoding> _logger;

    public LtvEncoding(IAppLogger<LtvEncoding> logger)
    {
        _logger = logger;
        
        _validators = CreateValidators();
    }
    
    private static Dictionary<AuracastLtvTypes, Func<LtvItem, bool>> CreateValidators()
    {
        return new Dictionary<AuracastLtvTypes, Func<LtvItem, bool>>
        {
            { AuracastLtvTypes.SourceName, ltvItem => ValidateRangeLength(ltvItem.Value.Length, 4, 128) },
            { AuracastLtvTypes.SourceAddressType, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 1) },
            { AuracastLtvTypes.SourceAddress, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 6) },
            { AuracastLtvTypes.SourceAdvSid, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 1) },
            { AuracastLtvTypes.BroadcastId, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 3) },
            { AuracastLtvTypes.BroadcastCode, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 16) },
            { AuracastLtvTypes.BisIndex, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 1) },
            { AuracastLtvTypes.Language, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 3) },
            { AuracastLtvTypes.ParentalRating, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 1) },
            { AuracastLtvTypes.AssistedListeningStream, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 1) },
            { AuracastLtvTypes.Base, ltvItem => ValidateRangeLength(ltvItem.Value.Length, 0, 252) },
            { AuracastLtvTypes.Encrypted, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 1) },
            { AuracastLtvTypes.IsSelectedSource, ltvItem => ValidateEqualLength(ltvItem.Value.Length, 1) }
        };
    }

    /// <summary>
    /// Returns null for null or empty input, and also when building the source throws.
    /// </summary>
    public AuracastSource Decode(byte[] encoded)
    {
        if (encoded == null || encoded.Length == 0)
        {
            return null;
        }

        // The array converts implicitly to Memory<byte>, so the buffer reads the caller's array
        // without copying it.
        var byteBuffer = new ByteBuffer(encoded);
        var ltvList = GetLtvItemsFromBytes(byteBuffer);

        var source = CreateAuracastSource(ltvList, _logger);
        return source;
    }

    public byte[] Encode(AuracastSource source)
    {
        if (source == null)
        {
            return [];
        }

        var ltvItems = ConvertToLtvItems(source);
        var encoded = ConvertLtvToBytes(ltvItems);

        return encoded;
    }

    /// <summary>
    /// Each field comes from the first item of its type, so a later duplicate is ignored. Any
    /// exception is logged and turned into a null result.
    /// </summary>
    private static AuracastSource CreateAuracastSource(List<LtvItem> ltvList, IAppLogger<LtvEncoding> logger)
    {
        try
        {
            string sourceName = null;
            var sourceNameBytes = ltvList.FirstOrDefault(x => x.Key == AuracastLtvTypes.SourceName)?.Value;
            if (sourceNameBytes != null)
            {
                sourceName = Encoding.UTF8.GetString(sourceNameBytes);
            }

            var baseBytes = ltvList.FirstOrDefault(x => x.Key == AuracastLtvTypes.Base)?.Value;
            var baseObject = AuracastSourceParser.ParseBase(baseBytes);

            // With no Base item, or when parsing yields null, GetSubgroups returns null and the
            // source gets an empty subgroup list.
            var subgroups = GetSubgroups(baseObject) ?? [];
            
            var bisIndex = ltvList.FirstOrDefault(x => x.Key == AuracastLtvTypes.BisIndex)?.Value;
            var value = bisIndex != null && bisIndex.Length == 1 ? bisIndex[0] : (int?)null;
            // The BisIndex byte is treated as one-based: a byte of 3 gives 2, which selects the
            // subgroup whose Index is 2. A missing item, or one not exactly one byte long, leaves
            // the value null and no subgroup is selected.
            var selectedGroupIndex = value - 1;
            var selectedSubgroup = selectedGroupIndex.HasValue
                ? subgroups.FirstOrDefault(x => x.Index == selectedGroupIndex)
                : null;

            // A source without a SourceName item still gets a unique name, a fresh GUID string.
            var name = sourceName ?? Guid.NewGuid().ToString();
            // Indexing [0] relies on the validator having required exactly one byte for this type;
            // a missing item yields null.
            var addressType = ltvList.FirstOrDefault(x => x.Key == AuracastLtvTypes.SourceAddressType)?.Value[0];
            var address = ltvList.FirstOrDefault(x => x.Key == AuracastLtvTypes.SourceAddress)?.Value;
            var broadcastCodeBytes = ltvList.FirstOrDefault(x => x.Key == AuracastLtvTypes.BroadcastCode)?.Value;
            var broadcastCode = broadcastCodeBytes != null ? Encoding.UTF8.GetString(broadcastCodeBytes) : null;
            var broadcastId = ltvList.FirstOrDefault(x => x.Key == AuracastLtvTypes.BroadcastId)?.Value;
            var sourceAdvSid = ltvList.FirstOrDefault(x => x.Key == AuracastLtvTypes.SourceAdvSid)?.Value[0];
            var encrypted = ltvList.FirstOrDefault(x => x.Key == AuracastLtvTypes.Encrypted);
            // A missing Encrypted item counts as 0, and Convert.ToBoolean maps any nonzero byte to
            // true.
            var isEncrypted = encrypted?.Value[0] ?? 0;

            var auracastSource = new AuracastSource(name, addressType, address, broadcastCode, broadcastId,
                sourceAdvSid, Convert.ToBoolean(isEncrypted), subgroups, selectedSubgroup);
            return auracastSource;
        }
        catch (Exception exception)
        {
            logger.Error(exception, "Failed to create AuracastSource");
            return null;
        }
    }

    /// <summary>
    /// A subgroup's Index is its zero-based position in the parsed Subgroups list.
    /// </summary>
    private static List<AuracastSubgroup> GetSubgroups(BroadcastAudioSourceEndpoint baseObject)
    {
        var subgroups = baseObject;

        if (subgroups == null)
        {
            return null;
        }

        var list = subgroups.Subgroups.Select(grp =>
                new AuracastSubgroup(
                    grp.GetMetadataName(),
                    baseObject.Subgroups.IndexOf(grp),
                    grp.GetMetadataString(Metadata.Language),
                    new AuracastStreamRating(grp.GetMetadataInt(Metadata.ParentalRating)),
                    grp.GetMetadataBool(Metadata.AssistedListening)
                )
        ).ToList();
        return list;
    }

    /// <summary>
    /// Only one subgroup is encoded: the selected one, or else the first. With neither, only the
    /// source-level items are written.
    /// </summary>
    private static List<LtvItem> ConvertToLtvItems(AuracastSource source)
    {
        var result = ConvertAuracastSourceToLtvItems(source);

        var selectedSubgroup = source.SelectedSubgroup ?? source.Subgroups.FirstOrDefault();
        var subgroupLtvItems = ConvertSubgroupToLtvItems(selectedSubgroup);
        result.AddRange(subgroupLtvItems);

        return result;
    }

    /// <summary>
    /// Items are emitted in a fixed order: address type, address, advertiser SID, broadcast id,
    /// broadcast code. SourceName and Encrypted are not written.
    /// </summary>
    private static List<LtvItem> ConvertAuracastSourceToLtvItems(AuracastSource source)
    {
        var result = new List<LtvItem>();
        
        AddLtvIfNotNull(result, AuracastLtvTypes.SourceAddressType, source.AddressType,
            i => i.HasValue ? [i.Value] : []);
        AddLtvIfNotNull(result, AuracastLtvTypes.SourceAddress, source.Address, i => i);
        AddLtvIfNotNull(result, AuracastLtvTypes.SourceAdvSid, source.AdvertiserSid, i => i.HasValue ? [i.Value] : []);
        AddLtvIfNotNull(result, AuracastLtvTypes.BroadcastId, source.BroadcastId, i => i);
        AddLtvIfNotNull(result, AuracastLtvTypes.BroadcastCode, source.BroadcastCode, EncodeBroadcastCode);
        
        return result;
    }

    /// <summary>
    /// Writes the subgroup's Index as the BisIndex byte, then its language, parental rating and
    /// assisted-listening flag, each only when present.
    /// </summary>
    private static List<LtvItem> ConvertSubgroupToLtvItems(AuracastSubgroup subgroup)
    {
        if (subgroup == null)
        {
            return [];
        }

        var result = new List<LtvItem>();
        
        AddLtvIfNotNull(result, AuracastLtvTypes.BisIndex, subgroup.Index, ConvertToBytes);
        AddLtvIfNotNull(result, AuracastLtvTypes.Language, subgroup.Language, Encoding.UTF8.GetBytes);
        AddLtvIfNotNull(result, AuracastLtvTypes.ParentalRating, subgroup.ParentalRating?.Value, ConvertToBytes);
        AddLtvIfNotNull(result, AuracastLtvTypes.AssistedListeningStream, subgroup.AssistedListening, ConvertToBytes);
        
        return result;
    }
    
    /// <summary>
    /// Takes codes of 4 to 16 characters and zero-pads their UTF-8 bytes to the fixed 16 bytes the
    /// decoder's validator expects. For example, "abcd" becomes 61 62 63 64 followed by twelve zero
    /// bytes.
    /// </summary>
    private static byte[] EncodeBroadcastCode(string broadcastCode)
    {
        if (broadcastCode.Length is > 16 or < 4)
        {
            throw new ArgumentException("Broadcast code length must be more than or equal 4 and less than or equal to 16");
        }

        var encoded = Encoding.UTF8.GetBytes(broadcastCode);
        var padded = new byte[16];
        encoded.CopyTo(padded, 0);

        return padded;
    }

    /// <summary>
    /// Produces a single byte through Convert.ToByte, so numbers must lie in 0–255 and true becomes
    /// 1. Null gives an empty array.
    /// </summary>
    private static byte[] ConvertToBytes<T>(T value)
    {
        if (value == null)
        {
            return [];
        }
        
        return [Convert.ToByte(value)];
    }

    /// <summary>
    /// Skips null values and conversions that give no bytes, so a zero-length item is never added.
    /// </summary>
    private static void AddLtvIfNotNull<T>(List<LtvItem> ltvItems, AuracastLtvTypes type, T value, Func<T, byte[]> converter)
    {
        if (value == null)
        {
            return;
        }

        var bytes = converter(value) ?? [];
        if (bytes.Length == 0) return;

        ltvItems.Add(new LtvItem(type, bytes));
    }

    /// <summary>
    /// Writes each item as its length byte, its type byte, then its value. A 3-byte BroadcastId
    /// becomes [4, type, b0, b1, b2]. Base items are never written, even if present.
    /// </summary>
    private static byte[] ConvertLtvToBytes(IEnumerable<LtvItem> ltvItems)
    {
        var buf = new List<byte>();

        foreach (var ltvItem in ltvItems)
        {
            if (ltvItem.Key != AuracastLtvTypes.Base)
            {
                buf.AddRange([ltvItem.Length, (byte)ltvItem.Key, ..ltvItem.Value]);
            }
        }

        return buf.ToArray();
    }

    /// <summary>
    /// Reads items until the buffer is empty or a length byte is out of range. The length byte
    /// counts the type byte plus the value, so the value holds length - 1 bytes.
    /// </summary>
    private List<LtvItem> GetLtvItemsFromBytes(ByteBuffer byteBuffer)
    {
        var result = new List<LtvItem>();

        while (byteBuffer.Length > 0)
        {
            var length = byteBuffer.PullInt(1);
            // After the length byte is pulled, the rest must hold `length` bytes (type plus
            // value). A zero length or a truncated item ends parsing, and items read so far are
            // kept.
            if (length < 1 || length > byteBuffer.Length)
            {
                break;
            }

            var type = (AuracastLtvTypes)(byte)byteBuffer.PullInt(1);
            var value = byteBuffer.PullMem(length - 1).ToArray();
            var ltvItem = new LtvItem(type, value);

            // An item that fails validation has already been consumed, so parsing continues with
            // the next one.
            if (ValidateLength(ltvItem))
            {
                result.Add(ltvItem);
            }
        }

        return result;
    }

    private bool ValidateLength(LtvItem ltvItem)
    {
        // An unknown type fails here because TryGetValue finds no validator.
        return _validators.TryGetValue(ltvItem.Key, out var validator) && validator(ltvItem);
    }

    private static bool ValidateEqualLength(int valueLength, byte expectedLength)
    {
        return valueLength == expectedLength;
    }

    private static bool ValidateRangeLength(int valueLength, byte minLength, byte maxLength)
    {
        return valueLength >= minLength && valueLength <= maxLength;
    }
}
