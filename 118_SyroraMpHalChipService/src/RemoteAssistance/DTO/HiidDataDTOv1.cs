using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// DTO rapper of the same type as the ChipCom HiidData.
    /// HiidData is renamed to the actual use case of a GALMERIA instrument
    /// </summary>
    public class HiidDataDTOv1
    {
        /// <summary>
        /// The version of the Hearing Instrument Interface Definition
        /// </summary>
        public string? Version { get; set; }

        /// <summary>
        /// Hiid properties.
        /// </summary>
        public Dictionary<string, object>? Properties { get; set; }
    }
}
