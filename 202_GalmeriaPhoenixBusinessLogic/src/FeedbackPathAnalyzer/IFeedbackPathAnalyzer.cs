using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer
{
    /// <summary>
    /// Acceptable MeasurementNoiseLevel
    /// </summary>
    [DataContract]
    public enum MeasurementNoiseLevel
    {
        /// <summary>
        /// The noise level is acceptable.
        /// </summary>
        [EnumMember]
        Acceptable,

        /// <summary>
        /// The noise level is too high.
        /// </summary>
        [EnumMember]
        TooHigh,
        Quiet = 2
    }

    /// <summary>
    /// Contain the possible measurement quality used for the retake FPA decision logic
    /// </summary>
    [DataContract]
    public enum MeasurementQuality
    {
        /// <summary>
        /// All criteria are match
        /// </summary>
        [EnumMember]
        Good,

        /// <summary>
        /// The criteria are quite match, re take FPA may not be needed
        /// </summary>
        [EnumMember]
        Fair,

        /// <summary>
        /// The criteria are bad, re take FPA must be done
        /// </summary>
        [EnumMember]
        Poor,

        /// <summary>
        /// The criteria are bad, re take FPA must be done
        /// </summary>
        [EnumMember]
        ErrorInMeasurement,
        Bad,
        StimulusTooLoud,
        StimulusTooWeak,
        FeedbackPathNotExamined = 7,
        FeedbackPathEstimateConfident = 8,
        FeedbackPathEstimateNotConfident = 9,
        Accepted = 10,
        Warning = 11
    }

    /// <summary>
    /// Contain the possible measurement status of the session FPA Measurement
    /// </summary>
    [DataContract]
    public enum MeasurementStatus
    {
        /// <summary>
        /// Initializing
        /// </summary>
        [EnumMember]
        Initializing,

        /// <summary>
        /// Stopped
        /// </summary>
        [EnumMember]
        Stopped,

        /// <summary>
        /// The session has started noise and is listening for feedback
        /// </summary>
        [EnumMember]
        EmittingNoise,

        /// <summary>
        /// Stopping
        /// </summary>
        [EnumMember]
        Stopping,

        /// <summary>
        /// One or more instruments has raised a fault
        /// </summary>
        [EnumMember]
        Faulted,
        Done,
        Failure,
        NotYetMeasured,
        Succeeded,
        Idle,
        Failed = Failure,
        Restarting = 10,
        Stabilizing = 11,
        Running = 12,
        NotStarted = 13,
        InProgress = 14,
        Success = 15
    }
}
