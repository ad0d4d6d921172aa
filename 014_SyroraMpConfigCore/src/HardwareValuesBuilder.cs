/*
 * Merges several hardware-values documents into one HardwareValues element. Their
 * HIPC.GenericModel and HIPC.HardwarePlatform children go under two comment markers, with repeats
 * dropped by Id and Uid.
 */
namespace Syrora.MpConfig.Core;

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public static class HardwareValuesBuilder
{
    public static XElement GenerateHardwareValuesDocument(XElement[] hardwareValuesDocuments)
    {
        var comparer = new HardwareValuesComparer();

        // HIPC.GenericModel
        // HIPC.HardwarePlatform

        return new XElement("HardwareValues",
            new XComment("GenericModel"),
            hardwareValuesDocuments.Elements("HIPC.GenericModel").Distinct(comparer),
            new XComment("HardwarePlatform"),
            hardwareValuesDocuments.Elements("HIPC.HardwarePlatform").Distinct(comparer));
    }
}

/// <summary>
/// Two elements match only when both are non-null and their Id and Uid values are equal; a missing
/// attribute matches only another missing one.
/// </summary>
internal class HardwareValuesComparer : IEqualityComparer<XElement>
{
    public bool Equals(XElement x, XElement y)
    {
        if (x == null || y == null)
        {
            return false;
        }

        // safe to do x.attribute since it checked not null above
        return string.Equals(x.Attribute("Id")?.Value, y.Attribute("Id")?.Value)
               && string.Equals(x.Attribute("Uid")?.Value, y.Attribute("Uid")?.Value);
    }

    /// <summary>
    /// Hashing only Uid stays consistent with Equals, since equal elements share Uid; elements
    /// without Uid hash to 0.
    /// </summary>
    public int GetHashCode(XElement obj) => obj.Attribute("Uid")?.Value.GetHashCode() ?? 0;
}
