using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Output holds raw HI values keyed by data member name; the consumer must apply unit
    /// conversion.
    /// </summary>
    [DataContract]
    public class EventDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The service id that the event occurred in.
        /// </summary>
        public int ServiceId { get; set; }

        /// <summary>
        /// Indicates the Id of the event.
        /// </summary>
        public byte EventId { get; set; }

        /// <summary>
        /// Dictionary of data members with respective values from the HI, in raw format. 
        /// Unit conversions must be done by the consumer within the software application.
        /// </summary>
        public IReadOnlyDictionary<string, object> Output { get; set; }

        /// <summary>
        /// Instrument port that originated this event.
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// The sequence number of the event.
        /// </summary>
        public byte SequenceNumber { get; set; }

        /// <summary>
        /// Builds a string consisting of the properties
        /// </summary>
        /// <returns>A string consisting of the properties</returns>
        public override string ToString()
        {
            // A null Output is written as length 0, so ToString does not throw; the values
            // themselves are not written.
            return $"ServiceId: {ServiceId}, EventId: {EventId}, Seq.No: {SequenceNumber}, Output length: {Output?.Count ?? 0}";
        }

    }
}
