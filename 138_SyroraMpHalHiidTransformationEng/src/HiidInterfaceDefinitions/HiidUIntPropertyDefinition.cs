/*
 * Reads JSON values as unsigned 32-bit integers and converts chip register values with
 * Convert.ToUInt32 using the invariant culture.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System;
using System.Globalization;
using System.Text.Json;

internal class HiidUIntPropertyDefinition : HiidPropertyDefinition
{
    public override object FromJson(JsonProperty token) => token.Value.GetUInt32();

    protected override object ConvertToChipRegisterValue(object chipValue) => Convert.ToUInt32(chipValue, CultureInfo.InvariantCulture);
}
