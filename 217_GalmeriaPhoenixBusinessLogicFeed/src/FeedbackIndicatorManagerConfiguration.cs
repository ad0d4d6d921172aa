using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

/// <summary>
/// Configuration data related to the feedback indicator manager.
/// </summary>
[DataContract]
public class FeedbackIndicatorManagerConfiguration
{
    /// <summary>
    /// Gets or sets the pauze in milliseconds between change of
    /// <see cref="IAcousticFeedbackMeasurementService.IsMeasuring"/>
    /// state and calling of <see cref="IFeedbackIndicatorManager.StartRiskMeasurement"/>
    /// or <see cref="IFeedbackIndicatorManager.StopRiskMeasurement"/>.
    /// </summary>
    [DataMember]
    public int PostExecutionDelayMs { get; set; }
}
