/*
 * Extension helpers that read a Subgroup's codec metadata by type and interpret the raw bytes as a
 * string, an integer or a flag.
 */
using System;
using System.Linq;
using System.Text;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public static class LtvExtensions
{
    /// <summary>
    /// Returns the value of the first CodecMeta entry whose Type equals the metadata enum cast to
    /// byte, or null when there is none.
    /// </summary>
    private static byte[] GetBaseItemValue(this Subgroup subgroup, Metadata type)
    {
        return subgroup.CodecMeta.FirstOrDefault(x => x.Type == (byte)type)?.Value;
    }

    public static string GetMetadataString(this Subgroup subgroup, Metadata type)
    {
        var itemValue = subgroup.GetBaseItemValue(type);

        return itemValue != null ? Encoding.UTF8.GetString(itemValue) : null;
    }

    public static bool? GetMetadataBool(this Subgroup subgroup, Metadata type)
    {
        // Null when the entry is absent; otherwise any nonzero integer is true.
        return subgroup.GetMetadataInt(type) is { } i ? Convert.ToBoolean(i) : null;
    }

    /// <summary>
    /// Values shorter than 4 bytes are zero-filled in the high positions, so on a little-endian
    /// platform [0x05] reads as 5. Longer values use only their first 4 bytes.
    /// </summary>
    public static int? GetMetadataInt(this Subgroup subgroup, Metadata type)
    {
        var itemValue = subgroup.GetBaseItemValue(type);

        if (itemValue == null)
        {
            return null;
        }

        if (itemValue.Length < 4)
        {
            var newValue = new byte[4];

            for (var i = 0; i < itemValue.Length; i++)
            {
                newValue[i] = itemValue[i];
            }

            return BitConverter.ToInt32(newValue);
        }

        return BitConverter.ToInt32(itemValue);
    }

    /// <summary>
    /// Prefers the program-info text and falls back to the language when that entry is missing.
    /// </summary>
    public static string GetMetadataName(this Subgroup subgroup)
    {
        return subgroup.GetMetadataString(Metadata.ProgramInfo) ?? subgroup.GetMetadataString(Metadata.Language);
    }
}
