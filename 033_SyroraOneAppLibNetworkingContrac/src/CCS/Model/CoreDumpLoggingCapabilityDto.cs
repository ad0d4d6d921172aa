using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

/// <summary>
/// Model for the CoreDump capability.
/// </summary>
public sealed class CoreDumpLoggingCapabilityDto
{
    /// <summary>
    /// Null when the payload has no "api" object, so callers must check it before reading Endpoint.
    /// </summary>
    [JsonPropertyName("api")]
    public ApiDto Api { get; set; }

    /// <summary>
    /// API configuration.
    /// </summary>
    public sealed class ApiDto
    {
        [JsonPropertyName("endpoint")]
        public string Endpoint { get; set; }

        /// <summary>
        /// The JSON key keeps the header name exactly, hyphens included, so renaming it breaks
        /// deserialization.
        /// </summary>
        [JsonPropertyName("Ocp-Apim-Subscription-Key")]
        public string OcpApimSubscriptionKey { get; set; }
    }
}
