namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// DTO wrapper for medium parameters to avoid conflicts
    /// </summary>
    public class MediumParametersDTOv1
    {
        /// <summary>
        /// Defines the amount of time the medium will wait when processing
        /// advertisements before picking the one with the best Received
        /// Signal Strength Indicator (RSSI).
        /// </summary>
        public uint AdvertisementProcessDelay { get; set; }

        /// <summary>
        /// Forces the time out for the hi-medium detection to be set to the specific value
        /// </summary>
        public uint? DetectionTimeout { get; set; }

        /// <summary>
        /// Indication that the medium uses wireless instead of wired communication
        /// </summary>
        public bool SupportsWireless { get; set; }

        /// <summary>
        /// The amount of connection that can be established for hi-medium detect
        /// </summary>
        public int? MaxConnectionsWhileDetecting { get; set; }
    }
}
