using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model
{
    /// <summary>
    /// Represents the Help And Support Links DTO.
    /// </summary>
    public sealed class HelpAndSupportLinksDto
    {
        /// <summary>
        /// Null when "video_instructions" is absent; keys are taken as-is from the payload.
        /// </summary>
        [JsonPropertyName("video_instructions")]
        public Dictionary<string, VideoInstructionsDto> VideoInstructions { get; set; }
    }
}
