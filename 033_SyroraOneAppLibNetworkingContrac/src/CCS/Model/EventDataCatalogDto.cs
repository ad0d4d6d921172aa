using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model
{
    /// <summary>
    /// EventDataCatalog capability model
    /// </summary>
    public sealed class EventDataCatalogDto
    {
        /// <summary>
        /// Either list is null, not empty, when the key is missing from the payload.
        /// </summary>
        [JsonPropertyName("blacklist")]
        public EntryDto[] Blacklist { get; set; }

        [JsonPropertyName("additional_whitelist")]
        public EntryDto[] AdditionalWhitelist { get; set; }

        /// <summary>
        /// Event details.
        /// </summary>
        public sealed class EntryDto
        {
            /// <summary>
            /// Event name.
            /// </summary>
            [JsonPropertyName("name")]
            public string Name { get; set; }

            /// <summary>
            /// Event version.
            /// </summary>
            [JsonPropertyName("version")]
            public string Version { get; set; }
        }
    }
}
