/*
 * Aggregates one logged memory session for serialization: its origin, id, instrument configuration
 * and start and end dates. It also holds the program list, an overall summary and a summary array,
 * usage and volume-control records, conversation tracking figures and LastSessionOnTime. Copy
 * builds a deep copy by calling each nested record's own Copy, such as those of LoggingProgram,
 * Summary and ConversationTracking, so the result can be changed without touching this session.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotSensitive, Service = "Godzilla")]
    public sealed class MemorySession
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public MemorySessionOrigin Origin { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public int SessionId { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public HipcConfiguration InstrumentId { get; set; }

        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public DateTime StartDate { get; set; }

        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "20.2")]
        public DateTime EndDate { get; set; }

        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "20.2")]
        public LoggingProgram[] Programs { get; set; }

        [DataMember(Order = 70)]
        [DataDictionary(ValidFrom = "20.2")]
        public Summary SummaryAll { get; set; }

        [DataMember(Order = 80)]
        [DataDictionary(ValidFrom = "20.2")]
        public Summary[] Summaries { get; set; }

        [DataMember(Order = 90)]
        [DataDictionary(ValidFrom = "20.2")]
        public UsageLogging Usage { get; set; }

        [DataMember(Order = 100)]
        [DataDictionary(ValidFrom = "20.2")]
        public VolumeControlLogging[] VolumeControl { get; set; }

        /// <summary>
        /// Members from Order 110 on carry a later ValidFrom than the rest, and their higher Order
        /// places them after the older members in the serialized form.
        /// </summary>
        [DataMember(Order = 110)]
        [DataDictionary(ValidFrom = "22.2")]
        public ConversationTracking ConversationTracking { get; set; }

        [DataMember(Order = 120)]
        [DataDictionary(ValidFrom = "22.2")]
        public uint LastSessionOnTime { get; set; }

        public MemorySession Copy()
        {
            // The ?. operators keep a null member null in the copy instead of throwing. Arrays are
            // rebuilt element by element, and Copy is called on each element, so arrays must not
            // hold null elements. The DateTime, int and uint fields copy by value.
            return new MemorySession()
            {
                SessionId = this.SessionId,
                InstrumentId = this.InstrumentId?.Copy(),
                EndDate = this.EndDate,
                StartDate = this.StartDate,
                Origin = this.Origin,
                Programs = this.Programs?.Select(p => p.Copy()).ToArray(),
                Summaries = this.Summaries?.Select(s => s.Copy()).ToArray(),
                SummaryAll = this.SummaryAll?.Copy(),
                Usage = this.Usage?.Copy(),
                VolumeControl = this.VolumeControl?.Select(v => v.Copy()).ToArray(),
                ConversationTracking = this.ConversationTracking?.Copy(),
                LastSessionOnTime = this.LastSessionOnTime,
            };
        }
    }
}
