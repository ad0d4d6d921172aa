// using Galmeria.Phoenix.BusinessLogic.SharedTypes.Configuration;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer;

/// <summary>
/// Contract for a software entity that creates the gain- and MPO limits
/// given to the legalizer engine, derived from hearing-instrument
/// configuration, the recorded response and the programming setup.
/// </summary>
public interface ILegalizerLimitsFactory
{
    /// <summary>
    /// Creates the MPO limits for a given instrument and programming setup.
    /// </summary>
    /// <param name="instrumentId">
    /// Identify the hearing instrument configuration in use.
    /// </param>
    /// <param name="program">
    /// The programming setup.
    /// </param>
    /// <param name="recdd">
    /// The recorded diffuse-field response taken into account when
    /// computing the MPO limits.
    /// </param>
    /// <param name="fullVentCompensation">
    /// The contribution to each frequency, in dB, from the ventilation to
    /// the full vent gain.
    /// </param>
    /// <returns>
    /// The minimum and maximum MPO limit and maximum slope the legalizer
    /// engine is to observe.
    /// </returns>
    LegalizerMpoLimits CreateMpoLimits(HipcConfiguration instrumentId,
        ProgramSetup program,
        Spectrum recdd,
        double[][] fullVentCompensation);

    /// <summary>
    /// Creates the gain limits for a given instrument, programming setup and
    /// anti-feedback situation.
    /// </summary>
    /// <param name="instrumentId">
    /// Identify the hearing instrument configuration in use.
    /// </param>
    /// <param name="program">
    /// The programming setup.
    /// </param>
    /// <param name="antiFeedbackOn">
    /// Whether the anti-feedback is on.
    /// </param>
    /// <param name="antiFeedbackMode">
    /// The anti-feedback mode.
    /// </param>
    /// <param name="antiFeedbackConfiguration">
    /// The anti-feedback configuration.
    /// </param>
    /// <param name="useFeedbackLimitAsMaxLimit">
    /// Whether the maximum gain should be the feedback limit.
    /// </param>
    /// <param name="feedbackLimitFor0DbLoopGain">
    /// The feedback limit(s) for 0 dB loop gain.
    /// </param>
    /// <param name="isFeedbackLimitMeasured">
    /// Whether the feedback limit for 0 dB loop gain has been measured.
    /// </param>
    /// <param name="recdd">
    /// The recorded diffuse-field response.
    /// </param>
    /// <param name="prescribedFeedbackLimit">
    /// A prescribed feedback limit.
    /// </param>
    /// <returns>
    /// The minimum and maximum gain along with the delta-gain, maximum
    /// gain-range and minimum- and maximum compression ratio matrices the
    /// legalizer engine is to observe.
    /// </returns>
    LegalizerGainLimits CreateGainLimits(HipcConfiguration instrumentId,
        ProgramSetup program,
        string antiFeedbackOn,
        string antiFeedbackMode,
        string antiFeedbackConfiguration,
        bool useFeedbackLimitAsMaxLimit,
        double[] feedbackLimitFor0DbLoopGain,
        bool isFeedbackLimitMeasured,
        Spectrum recdd,
        double[] prescribedFeedbackLimit);

    /// <summary>
    /// Calculates the feedback limit (FBL).
    /// </summary>
    double[] CalculateFeedbackLimit(HipcConfiguration instrumentId,
        ProgramSetup program,
        Spectrum recdd,
        string antiFeedbackOn,
        string antiFeedbackMode,
        string antiFeedbackConfiguration,
        double[] feedbackLimitFor0DbLoopGain,
        bool isFeedbackMeasured);

    /// <summary>
    /// Calculates the Full-On insertion gain response.
    /// </summary>
    Spectrum CalculateFullOnInsertionGain(HipcConfiguration instrumentId,
        Spectrum recdd);
}
