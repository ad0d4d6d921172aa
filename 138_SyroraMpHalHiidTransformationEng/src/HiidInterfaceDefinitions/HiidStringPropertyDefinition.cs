/*
 * Handles string properties, which may carry raw integers or enumeration IDs backed by numeric
 * register values.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

internal class HiidStringPropertyDefinition : HiidPropertyDefinition
{
    /// <summary>
    /// Boxed int and uint values are written straight to RegisterName; any other value goes through
    /// the mapping's ToChip.
    /// </summary>
    public override IReadOnlyDictionary<string, object> ToChip(object propertyValue, ICrossBarProvider crossBarProvider)
    {
        if (propertyValue is int)
        {
            var intValue = (int)propertyValue;
            return new Dictionary<string, object> { { this.MappingDefinition.RegisterName, intValue } };
        }

        if (propertyValue is uint)
        {
            var intValue = (uint)propertyValue;
            return new Dictionary<string, object> { { this.MappingDefinition.RegisterName, intValue } };
        }

        return base.ToChip(propertyValue, crossBarProvider);
    }

    public override object FromJson(JsonProperty token)
    {
        // With an enumeration mapping, a numeric token is turned back into the ID whose value
        // equals it, e.g. {"On": 1} with token 1 gives "On"; Single throws when no ID or several
        // IDs have that value.
        if (token.Value.ValueKind == JsonValueKind.Number && this.MappingDefinition is EnumerationHiidMappingDefinition enumerationHiidMappingDefinition)
        {
            var number = token.Value.GetInt32();
            return enumerationHiidMappingDefinition.Enumerations.Single(kvp => kvp.Value == number).Key;
        }

        // GetString throws for tokens that are neither strings nor null.
        return token.Value.GetString();
    }

    protected override object ConvertToChipRegisterValue(object chipValue)
    {
        // Convert.ToInt32 rounds doubles to the nearest integer, with halves going to the even
        // one, so 3.6 gives 4 and 2.5 gives 2; the other types use casts that truncate instead.
        if (!chipValue.GetType().IsArray)
        {
            return Convert.ToInt32(chipValue, CultureInfo.InvariantCulture);
        }

        var i32value = new List<int>();
        foreach (var value in (Array)chipValue)
        {
            i32value.Add(Convert.ToInt32(value));
        }

        return i32value.ToArray();
    }
}
