using System;
using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// Event arguments for event data reception.
    /// </summary>
    public class EventDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates an instance of event data reception event argument holder.
        /// </summary>
        /// <param name="serviceId">The service identifier.</param>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="sequenceNumber">The event sequence number.</param>
        /// <param name="output">The output data dictionary.</param>
        public EventDataReceivedEventArgs(int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object>? output)
        {
            // Output may be null; ToString shows a length of 0 then.
            ServiceId = serviceId;
            EventId = eventId;
            Output = output;
            SequenceNumber = sequenceNumber;
        }

        /// <summary>
        /// Gets the service identifier.
        /// </summary>
        public int ServiceId { get; }

        /// <summary>
        /// Gets the event identifier.
        /// </summary>
        public byte EventId { get; }

        /// <summary>
        /// Gets the event sequence number.
        /// The event sequence number is an ever incrementing counter that is used to ensure that the
        /// event data is delivered in the correct order.
        /// </summary>
        public byte SequenceNumber { get; }

        /// <summary>
        /// Gets the output data dictionary.
        /// </summary>
        public IReadOnlyDictionary<string, object>? Output { get; }

        /// <summary>
        /// Returns a string representation of the object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString() => $"ServiceId: {ServiceId}, EventId: {EventId}, Seq.No: {SequenceNumber}, Output length: {Output?.Count ?? 0}";
    }
}
