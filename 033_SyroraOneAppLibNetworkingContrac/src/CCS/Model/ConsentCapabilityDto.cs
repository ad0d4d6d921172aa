/*
 * Holds the consent service URL, bound from the camelCase JSON key "consentServiceUrl".
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model
{
    /// <summary>
    /// Consent capability model
    /// </summary>
    public sealed class ConsentCapabilityDto
    {
        [JsonPropertyName("consentServiceUrl")]
        public string ConsentServiceUrl { get; set; }
    }
}
