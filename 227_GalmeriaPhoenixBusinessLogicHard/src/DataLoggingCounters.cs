using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Read counters
    /// </summary>
    [DataContract]
    public class DataLoggingCounters : IDataLoggingCounters
    {
        /// <summary>
        /// Validity start date (even if reset)
        /// </summary>
        [DataMember(Order = 10)]
        public DateTime StartDate  { get; set; }

        /// <summary>
        /// last clear date
        /// </summary>
        [DataMember(Order = 20)]
        public DateTime LastClearedDate { get; set; }

        /// <summary>
        /// Last sessions information
        /// </summary>
        [DataMember(Order = 30)]
        public ConversationTrackingCounters LastSessionCounters { get; set; }

        /// <summary>
        /// Recent (last 'x' days) sessions info each containing xx speech intervals and xx Noise intervals
        /// </summary>
        [DataMember(Order = 40)]
        [XmlIgnore]
        public ConversationTrackingCounters[] RecentCounters { get; set; }

        /// <summary>
        /// Long term (last 'x' days) sessions info each containing xx speech intervals and xx Noise intervals
        /// </summary>
        [DataMember(Order = 50)]
        [XmlIgnore]
        public ConversationTrackingCounters[] LongTermCounters { get; set; }

        /// <summary>
        /// Usage Duration start date (even if reset)
        /// </summary>
        [DataMember(Order = 60)]
        public UsageDuration UsageDuration { get; set; }

        /// <summary>
        /// Program usage start date (even if reset)
        /// </summary>
        [DataMember(Order = 70)]
        public ProgramUsage ProgramUsage { get; set; }

        /// <summary>
        /// Volume offset start date (even if reset)
        /// </summary>
        [DataMember(Order = 80)]
        public VolumeOffset VolumeOffset { get; set; }

        /// <summary>
        /// Streaming usage start date (even if reset)
        /// </summary>
        [DataMember(Order = 90)]
        public StreamingUsage StreamingUsage { get; set; }

        /// <summary>
        /// Last session's on time
        /// </summary>
        [DataMember(Order = 100)]
        public uint LastSessionOnTime { get; set; }

        /// <summary>
        /// Valid for LTX HIs. Last session's accelration based wear time
        /// </summary>
        [DataMember(Order = 110)]
        public uint? LastSessionWearTime { get; set; }
    }

    /// <summary>
    /// Speech and no-speech counters are jagged arrays kept per interval; Order is a data field,
    /// distinct from the DataMember ordering.
    /// </summary>
    [DataContract]
    public class ConversationTrackingCounters
    {
        public ConversationTrackingCounters()
        {
        }

        /// <summary>
        /// DataMember Order values fix the serialized member sequence; keep gaps of ten so new
        /// members can be inserted without reordering existing ones.
        /// </summary>
        [DataMember(Order = 10)] 
        public int Order { get; set; }

        [DataMember(Order = 20)]
        public ulong[][] SpeechCounters { get; set; }

        [DataMember(Order = 30)]
        public ulong[][] NoSpeechCounters { get; set; }
    }

    [DataContract]
    public class UsageDuration
    {
        [DataMember(Order = 10)]
        public ulong[] Duration { get; set; }
    }

    [DataContract]
    public class ProgramUsage
    {
        [DataMember(Order = 10)]
        public ulong[][] UsagePrEnv { get; set; }
    }

    /// <summary>
    /// Volume offsets are signed because an offset can be negative, unlike the unsigned usage
    /// counters.
    /// </summary>
    [DataContract]
    public class VolumeOffset
    {
        [DataMember(Order = 10)]
        public int[][] VolumeOffsetPrEnv { get; set; }
    }

    [DataContract]
    public class StreamingUsage
    {
        [DataMember(Order = 10)]
        public ulong[] Streaming { get; set; }
    }
}
