/*
 * Reads JSON values as 32-bit integers and converts chip register values to Int32 using the
 * invariant culture.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System;
using System.Globalization;
using System.Text.Json;

internal class HiidIntPropertyDefinition : HiidPropertyDefinition
{
    public override object FromJson(JsonProperty token) => token.Value.GetInt32();

    protected override object ConvertToChipRegisterValue(object chipValue) => Convert.ToInt32(chipValue, CultureInfo.InvariantCulture);
}
