/*
 * Reads JSON arrays of integers and converts chip vectors to int arrays.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System.Linq;
using System.Text.Json;

internal class HiidVectorIntPropertyDefinition : HiidPropertyDefinition
{
    public override object FromJson(JsonProperty token)
    => token.Value.EnumerateArray().Select(a => a.GetInt32()).ToArray();

    /// <summary>
    /// Expects a double[] and truncates each element, so {1.9, -2.5} becomes {1, -2}.
    /// </summary>
    protected override object ConvertToChipRegisterValue(object chipValue) => ((double[])chipValue).Select(value => (int)value).ToArray();
}
