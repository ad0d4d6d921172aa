using System.Runtime.Serialization;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager;

/// <summary>
/// Defines the measurement quality.
/// </summary>
[DataContract]
public enum MeasurementQuality
{
    /// <summary>
    /// The measurement is OK.
    /// </summary>
    [EnumMember]
    Good,

    /// <summary>
    /// The measurement has problems.
    /// </summary>
    [EnumMember]
    Poor,

    /// <summary>
    /// There was a measurement error.
    /// </summary>
    [EnumMember]
    ErrorInMeasurement,
    Error = ErrorInMeasurement,
    NoMeasurement,
    FeedbackPathNotExamined = 4,
    FeedbackPathEstimateConfident = 5,
    FeedbackPathEstimateNotConfident = 6
}

/// <summary>
/// Defines the measurement status.
/// </summary>
[DataContract]
public enum MeasurementStatus
{
    /// <summary>
    /// Initializing HW before next measurement.
    /// </summary>
    [EnumMember]
    Initializing,

    /// <summary>
    /// Waiting for start/stop command.
    /// </summary>
    [EnumMember]
    Stopped,

    /// <summary>
    /// Emitting white noise before triggering a new measurement.
    /// </summary>
    [EnumMember]
    EmittingNoise,

    /// <summary>
    /// Stopping the noise and waiting for a result.
    /// </summary>
    [EnumMember]
    Stopping,

    /// <summary>
    /// Fault during measure, causing the current measurement to be lost.
    /// </summary>
    [EnumMember]
    Faulted,
    Starting = 200,
    InProgress = 201,
    Done = 202,
    Failed = 203,
    Restarting = 5,
    Stabilizing = 6,
    Running = 7
}

/// <summary>
/// Defines the measurement result.
/// </summary>
[DataContract]
public class MeasurementResult
{
    /// <summary>
    /// Gets or sets the estimated front feedback path per frequency bin.
    /// </summary>
    [DataMember]
    public double[][]? FeedbackPathEstimateFront { get; set; }

    /// <summary>
    /// Gets or sets the estimated rear feedback path per frequency bin.
    /// </summary>
    [DataMember]
    public double[][]? FeedbackPathEstimateRear { get; set; }

    /// <summary>
    /// Gets or sets the measurement quality.
    /// </summary>
    [DataMember]
    public MeasurementQuality MeasurementQuality { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this is the final measurement result.
    /// </summary>
    [DataMember]
    public bool FinalResult { get; set; }
}
