using System;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// Internal package used for handling controls towards HAL
    /// </summary>
    public class HalControlPackageDTOv1
    {
        /// <summary>
        /// Unused timestamp
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Current transport session id for the request
        /// </summary>
        public Guid TransportSessionId { get; set; }

        /// <summary>
        /// When reciving the package, this will be filled with true,
        /// if nothing failed during the function execution.
        /// </summary>
        public bool Success { get; set; }
    }
}
