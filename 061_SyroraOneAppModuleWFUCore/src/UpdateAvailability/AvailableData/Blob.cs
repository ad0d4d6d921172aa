/*
 * JSON shape of a content blob; both members are required, so they must be set when an instance is
 * created.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

public class Blob
{
    [JsonPropertyName("ContentType")]
    public required string ContentType { get; set; }

    [JsonPropertyName("ContentURL")]
    public required string ContentURL { get; set; }
}
