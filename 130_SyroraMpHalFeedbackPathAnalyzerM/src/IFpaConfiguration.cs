/*
 * Defines the internal set of measurement parameters that the controller factory receives from the
 * container. Each method reads one scalar or array value out of a device's configuration
 * dictionary.
 */
namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    using System.Collections.Generic;

    /// <summary>
    /// The container binds this contract to FpaConfiguration.
    /// </summary>
    internal interface IFpaConfiguration
    {
        double GetMinimumGain(IReadOnlyDictionary<string, object> hipcConfiguration);

        double GetMaxWhiteNoiseOutputLevelAtEarDrum(IReadOnlyDictionary<string, object> hipcConfiguration);

        double GetInputLevel(IReadOnlyDictionary<string, object> hipcConfiguration);

        double GetMeasuringTime(IReadOnlyDictionary<string, object> hipcConfiguration);

        /// <summary>
        /// Returns an array of values, unlike the scalar timing getters above it.
        /// </summary>
        double[] GetStepSizeChangeTime(IReadOnlyDictionary<string, object> hipcConfiguration);

        double[] GetStepSize(IReadOnlyDictionary<string, object> hipcConfiguration);

        double[] GetFftFrequencies(IReadOnlyDictionary<string, object> hipcConfiguration);

        double GetStableTime1(IReadOnlyDictionary<string, object> hipcConfiguration);

        double GetStableTime2(IReadOnlyDictionary<string, object> hipcConfiguration);

        double GetDisregardNoiseLevelTime(IReadOnlyDictionary<string, object> hipcConfiguration);

        double GetNoiseLevelThreshold(IReadOnlyDictionary<string, object> hipcConfiguration);

        /// <summary>
        /// Takes the same dictionary type as the other members, despite the parameter name. The
        /// result is jagged, one inner array per outer entry.
        /// </summary>
        double[][] KneePointLevels(IReadOnlyDictionary<string, object> hipcConfigurationId);

        double[] Oeg(IReadOnlyDictionary<string, object> hipcConfigurationId);

        double[] GetGainAndMpoCenterFrequencies(IReadOnlyDictionary<string, object> hipcConfigurationId);

        double[] GetCrossoverFrequencies(IReadOnlyDictionary<string, object> hipcConfigurationId);

        /// <summary>
        /// Returns a jagged array, like KneePointLevels.
        /// </summary>
        double[][] GetWhiteNoise(IReadOnlyDictionary<string, object> hipcConfiguration);
    }
}
