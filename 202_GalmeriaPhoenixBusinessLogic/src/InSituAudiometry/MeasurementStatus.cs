using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometry
{
    /// <summary>
    /// Represents the current status of insituaudiometry measurement
    /// </summary>
    [DataContract]
    public enum MeasurementStatus
    {
        /// <summary>
        /// Indicates that the measurement is ready.
        /// </summary>
        [EnumMember]
        Ready,
        /// <summary>
        /// Indicates that the measurement has stopped.
        /// </summary>
        [EnumMember]
        Stopped,
        /// <summary>
        /// Indicates a talk over condition is detected.
        /// </summary>
        [EnumMember]
        TalkOver,
        // Other names the hardware-abstraction facade uses for the same values.
        NotStarted = Ready, Done = Stopped, InProgress = TalkOver
    }
}
