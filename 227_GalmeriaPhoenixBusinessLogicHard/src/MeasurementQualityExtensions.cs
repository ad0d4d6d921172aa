/*
 * Maps the HAL's feedback-path MeasurementStatus to the business-layer MeasurementStatus in one
 * direction only, matching the five states Restarting, Initializing, Stabilizing, Running and
 * Failed by name.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal static class MeasurementQualityExtensions
{
    /// <summary>
    /// Any HAL value outside those five gives null rather than an exception, so a caller must check
    /// HasValue; no ToHalType counterpart for status exists here.
    /// </summary>
    internal static FeedbackPathAnalyzer.MeasurementStatus?
        ToPhoenixType(this Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementStatus measurementStatus) =>
        measurementStatus switch
        {
            Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementStatus.Restarting => Phoenix.BusinessLogic
                .FeedbackPathAnalyzer.MeasurementStatus.Restarting,
            Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementStatus.Initializing => Phoenix.BusinessLogic
                .FeedbackPathAnalyzer.MeasurementStatus.Initializing,
            Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementStatus.Stabilizing => Phoenix.BusinessLogic
                .FeedbackPathAnalyzer.MeasurementStatus.Stabilizing,
            Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementStatus.Running => Phoenix.BusinessLogic
                .FeedbackPathAnalyzer.MeasurementStatus.Running,
            Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementStatus.Failed => Phoenix.BusinessLogic
                .FeedbackPathAnalyzer.MeasurementStatus.Failed,
            _ => null
        };
}
