/*
 * Maps feedback-path MeasurementQuality in both directions between the HAL and the business layer,
 * matching the three members FeedbackPathNotExamined, FeedbackPathEstimateConfident and
 * FeedbackPathEstimateNotConfident by name. Both switches list the same three members, so a value
 * taken through one switch and back returns unchanged.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal static class sMeasurementStatusExtensions
{
    /// <summary>
    /// An unlisted HAL value gives null, and MeasurementResultExtensions.ToPhoenixType then throws
    /// when it reads .Value.
    /// </summary>
    internal static FeedbackPathAnalyzer.MeasurementQuality? ToPhoenixType(
        this Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementQuality measurementQuality) =>
        measurementQuality switch
        {
            Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementQuality.FeedbackPathNotExamined => Phoenix
                .BusinessLogic.FeedbackPathAnalyzer.MeasurementQuality.FeedbackPathNotExamined,
            Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementQuality.FeedbackPathEstimateConfident => Phoenix
                .BusinessLogic.FeedbackPathAnalyzer.MeasurementQuality.FeedbackPathEstimateConfident,
            Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementQuality.FeedbackPathEstimateNotConfident => Phoenix
                .BusinessLogic.FeedbackPathAnalyzer.MeasurementQuality.FeedbackPathEstimateNotConfident,
            _ => null
        };

    /// <summary>
    /// Keep this list in step with ToPhoenixType above, because a member present in only one switch
    /// would convert one way and come back as null.
    /// </summary>
    internal static Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementQuality? ToHalType(
        this FeedbackPathAnalyzer.MeasurementQuality measurementQuality) =>
        measurementQuality switch
        {
            FeedbackPathAnalyzer.MeasurementQuality.FeedbackPathNotExamined => Syrora.MpHal.FeedbackPathAnalyzerManager
                .MeasurementQuality.FeedbackPathNotExamined,
            FeedbackPathAnalyzer.MeasurementQuality.FeedbackPathEstimateConfident => Syrora.MpHal
                .FeedbackPathAnalyzerManager.MeasurementQuality.FeedbackPathEstimateConfident,
            FeedbackPathAnalyzer.MeasurementQuality.FeedbackPathEstimateNotConfident => Syrora.MpHal
                .FeedbackPathAnalyzerManager.MeasurementQuality.FeedbackPathEstimateNotConfident,
            _ => null
        };
}
