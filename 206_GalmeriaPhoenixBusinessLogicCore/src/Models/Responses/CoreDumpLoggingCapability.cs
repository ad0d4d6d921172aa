using Newtonsoft.Json;
using System;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Models.Responses
{
    /// <summary>
    /// Represents a core dump logging capability. Used only for deserialization.
    /// </summary>
    internal class CoreDumpLoggingCapability
    {
        /// <summary>
        /// Gets or sets the metadata id.
        /// </summary>
        /// <value>
        /// The metadata id.
        /// </value>
        [JsonProperty("metadata_id")]
        internal Guid MetadataId { get; set; }

        /// <summary>
        /// Gets or sets the API.
        /// </summary>
        /// <value>
        /// The API.
        /// </value>
        [JsonProperty("api")]
        internal Api Api { get; set; }
    }
}
