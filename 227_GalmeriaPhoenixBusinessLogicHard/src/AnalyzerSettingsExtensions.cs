/*
 * Builds the HAL analyzer settings array from the business-layer array, one new element for each
 * input element, in the same order.
 */
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal static class AnalyzerSettingsExtensions
{
    internal static Syrora.MpHal.FeedbackPathAnalyzerManager.AnalyzerSettings[] ToHalType(
        this FeedbackPathAnalyzer.AnalyzerSettings[] analyzerSettings)
    {
        // Port is assigned as it is, and DeviceData goes through its own ToHalType.
        return analyzerSettings.Select(x => new Syrora.MpHal.FeedbackPathAnalyzerManager.AnalyzerSettings
            { DeviceData = x.DeviceData.ToHalType(), Port = x.Port }).ToArray();
    }
}
