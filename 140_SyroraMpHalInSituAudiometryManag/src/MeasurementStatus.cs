using System.Runtime.Serialization;

namespace Syrora.MpHal.InSituAudiometryManager
{
    /// <summary>
    /// DataContract with EnumMember keeps these values serializable for contract-based clients.
    /// </summary>
    [DataContract]
    public enum MeasurementStatus
    {
        [EnumMember]
        Ready,

        [EnumMember]
        Stopped,

        [EnumMember]
        TalkOver,
        MeasurementIdle = Ready,
        MeasurementCompleted = Stopped,
        MeasurementInProgress = TalkOver,
        // Other names the hardware-abstraction facade uses for the same values.
        NotStarted = Ready, Done = Stopped, InProgress = TalkOver,
    }
}
