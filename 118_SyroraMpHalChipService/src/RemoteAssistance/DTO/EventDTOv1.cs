namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// Corresponds to an instance of Event
    /// </summary>
    public class EventDTOv1
    {
        /// <summary>
        /// The Id of the service that published this event
        /// </summary>
        public int ServiceId { get; set; }

        /// <summary>
        /// Id given when subscribing to the event
        /// </summary>
        public byte EventHandleId { get; set; }
    }
}
