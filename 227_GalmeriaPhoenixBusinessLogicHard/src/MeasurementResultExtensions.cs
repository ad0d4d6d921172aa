/*
 * Converts a feedback-path measurement result between the business layer and the HAL. It copies
 * the front and rear estimates, renames IsFinalResult to FinalResult and back, and converts
 * MeasurementQuality through the mappers in sMeasurementStatusExtensions.
 */
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal static class MeasurementResultExtensions
{
    /// <summary>
    /// If the quality maps to null, .Value throws InvalidOperationException, so an unmapped quality
    /// stops the whole conversion.
    /// </summary>
    internal static Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementResult
        ToHalType(this FeedbackPathAnalyzer.MeasurementResult measurementResult)
    {
        return new Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementResult
        {
            FeedbackPathEstimateFront = measurementResult.FeedbackPathEstimateFront,
            FeedbackPathEstimateRear = measurementResult.FeedbackPathEstimateRear,
            FinalResult = measurementResult.IsFinalResult,
            MeasurementQuality = measurementResult.MeasurementQuality.ToHalType()!.Value,
        };
    }
    
    /// <summary>
    /// The return type is nullable, but this never returns null; it always builds a new result or
    /// throws the same way ToHalType does.
    /// </summary>
    internal static FeedbackPathAnalyzer.MeasurementResult?
        ToPhoenixType(this Syrora.MpHal.FeedbackPathAnalyzerManager.MeasurementResult measurementResult)
    {
        return new FeedbackPathAnalyzer.MeasurementResult
        {
            FeedbackPathEstimateFront = measurementResult.FeedbackPathEstimateFront,
            FeedbackPathEstimateRear = measurementResult.FeedbackPathEstimateRear,
            IsFinalResult = measurementResult.FinalResult,
            MeasurementQuality = measurementResult.MeasurementQuality.ToPhoenixType()!.Value,
        };
    }
}
