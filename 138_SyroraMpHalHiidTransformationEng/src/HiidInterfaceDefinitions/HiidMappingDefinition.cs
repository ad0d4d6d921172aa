/*
 * Maps a HIID property, identified by LinkValue, to one chip register, copying the value unchanged
 * in both directions apart from the converter.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System;
using System.Collections.Generic;

internal class HiidMappingDefinition
{
    public virtual IEnumerable<string> RegisterNames => new[] { this.RegisterName };

    public string RegisterName { get; set; }

    public string LinkValue { get; set; }

    public virtual IReadOnlyDictionary<string, object> ToChip(object value, ICrossBarProvider crossBarProvider)
        => new Dictionary<string, object> { { this.RegisterName, value } };

    /// <summary>
    /// Null registers give null, and a dictionary without this register gives an empty string
    /// rather than converter output; otherwise the stored value goes through the converter.
    /// </summary>
    public virtual object FromChip(IReadOnlyDictionary<string, object> registers, Func<object, object> converter, ICrossBarProvider crossBarProvider)
    {
        if (registers == null)
        {
            return null;
        }

        if (!registers.TryGetValue(this.RegisterName, out var value))
        {
            return string.Empty;
        }

        return converter.Invoke(value);
    }
}
