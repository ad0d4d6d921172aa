/*
 * Holds the states of the phone notification toggles for hearing-aid battery levels as one
 * low-battery value and four percentage values. It serializes with Newtonsoft.Json, and its
 * GodzillaDataDictionary attributes document each field. All values are set in the constructor,
 * and the type is immutable after that.
 */
using Newtonsoft.Json;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.HearingAids.Models;

[GodzillaDataDictionary(Purpose = "Describes state of battery phone notifications",
        Comment = "Enabled | Disabled | NotAvailable", ValidFrom = "23H1+", DataSensitivity = Sensitivity.No)]
public sealed class ToggleState
{
    /// <summary>
    /// The strings are stored as passed without any check. The attribute comment lists Enabled,
    /// Disabled and NotAvailable, but any string, null included, is accepted.
    /// </summary>
    public ToggleState(string lowBattery, string tenPercent, string twentyPercent, string thirtyPercent,
        string fiftyPercent)
    {
        LowBattery = lowBattery;
        TenPercent = tenPercent;
        TwentyPercent = twentyPercent;
        ThirtyPercent = thirtyPercent;
        FiftyPercent = fiftyPercent;
    }

    /// <summary>
    /// This property has no JsonProperty attribute, so its JSON key comes from the property name
    /// under the serializer's settings.
    /// </summary>
    [GodzillaDataDictionary(Purpose = "Low Battery toggle", ValidFrom = "23H1+", DataSensitivity = Sensitivity.No)]
    public string LowBattery { get; }

    /// <summary>
    /// JsonProperty makes the JSON key "10%" in place of TenPercent. The 20%, 30% and 50%
    /// properties below follow the same pattern.
    /// </summary>
    [GodzillaDataDictionary(Purpose = "10% toggle", ValidFrom = "23H1+", DataSensitivity = Sensitivity.No)]
    [JsonProperty("10%")]
    public string TenPercent { get; }

    [GodzillaDataDictionary(Purpose = "20% toggle", ValidFrom = "23H1+", DataSensitivity = Sensitivity.No)]
    [JsonProperty("20%")]
    public string TwentyPercent { get; }

    [GodzillaDataDictionary(Purpose = "30% toggle", ValidFrom = "23H1+", DataSensitivity = Sensitivity.No)]
    [JsonProperty("30%")]
    public string ThirtyPercent { get; }

    [GodzillaDataDictionary(Purpose = "50% toggle", ValidFrom = "23H1+", DataSensitivity = Sensitivity.No)]
    [JsonProperty("50%")]
    public string FiftyPercent { get; }
}
