/*
 * Instrument communication states as bit flags, each member a distinct power of two from 1 to
 * 16777216, so several states combine into one value and are tested with HasFlag or a mask.
 */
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
        /// None is 0, so HasFlag(None) is always true; compare against None with equality instead.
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
        [EnumMember]
        FlushPending = 256,
        [EnumMember]
        FlushStarted = 512,
        [EnumMember]
        FlushCompleted = 1024,
        [EnumMember]
        FlushFailed = 2048,
        /// <summary>
        /// Members from here lack EnumMember and stay outside the data contract, yet combine like
        /// the rest: Connected | Awake is 2105344.
        /// </summary>
        Unavailable = 4096,
        Awake = 8192,
        Active = 16384,
        StickyLink = 32768,
        StickyLinkInternal = 65536,
        Connectable = 131072,
        TreatmentApp = 262144,
        WakeUpAllowed = 524288,
        WakeUpRequested = 1048576,
        Connected = 2097152,
        ConnectedDown = 4194304,
        ConnectedHighPower = 8388608,
        Disconnected = 16777216,
    }
}
