using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// The communication state of the instrument 
    /// </summary>
    [DataContract]
    [Flags]
    public enum CommunicationStates
    {
        /// <summary>
        /// Flags: several states can be set at once, e.g. Busy | FlushStarted = 2 + 512 = 514.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        Ready = 1,
        [EnumMember]
        Busy = 2,
        [EnumMember]
        AudibleSettingsUpdateStarted = 4,
        [EnumMember]
        AudibleSettingsUpdateCompleted = 8,
        [EnumMember]
        BackgroundOperationPending = 16,
        [EnumMember]
        BackgroundOperationStarted = 32,
        [EnumMember]
        BackgroundOperationStopped = 64,
        [EnumMember]
        BackgroundOperationCompleted = 128,
        /// <summary>
        /// The four Flush bits follow a pending, started, completed or failed sequence, matching
        /// the four BackgroundOperation bits above.
        /// </summary>
        [EnumMember]
        FlushPending = 256,
        [EnumMember]
        FlushStarted = 512,
        [EnumMember]
        FlushCompleted = 1024,
        [EnumMember]
        FlushFailed = 2048,
    }
}
