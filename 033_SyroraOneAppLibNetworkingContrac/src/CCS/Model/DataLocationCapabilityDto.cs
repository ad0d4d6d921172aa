using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model
{
    /// <summary>
    /// Data location contract.
    /// </summary>
    public sealed class DataLocationCapabilityDto
    {
        /// <summary>
        /// Gets or sets the set of countries.
        /// </summary>
        [JsonPropertyName("countries")]
        public CountryDto[] Countries { get; set; }
    }

    /// <summary>
    /// Represents a country.
    /// </summary>
    public sealed class CountryDto
    {
        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        [JsonPropertyName("code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [JsonPropertyName("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Contains information about the error in CCS service, that AIM should
    /// not backoff the retries.
    /// </summary>
    public sealed class DataLocationCapabilityErrorDto
    {
        /// <summary>
        /// Gets or sets supported language tags.
        /// </summary>
        [JsonPropertyName("supported_language_tags")]
        public string[] SupportedLanguageTags { get; set; }
    }
}
