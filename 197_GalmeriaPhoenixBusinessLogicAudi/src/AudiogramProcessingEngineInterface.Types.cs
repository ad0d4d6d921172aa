namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix;

/// <summary>
/// Flags for processing type for getting AC/BC etc.
/// </summary>
[Flags]
public enum ProcessingFlags : int
{
    // Nothing
    None = 0,

    // Make an audiogram complete after doing own processing, interpolate etc.
    MakeAudiogramComplete = 1 << 0,

    // Apply pure tone audiogram correction based on the Increasing Stimulus Test results, or alternatively make an ABR audiogram correction
    // This flag means that any other corrections like Occlusion correction or Masking Level correction is not applied 
    ApplyOnlyABRCorrection = 1 << 1,

    // Ignore the case where the In-Situ audiogram is used for reliable thresholds at certain frequencies
    IgnoreUseInSituAudiogram = 1 << 2,

    // Apply the ear canal (real-ear) correction to the audiogram
    UseEarCanalCorrection = 1 << 3,

    // Use the In-Situ audiogram where it is used instead of the AC audiogram
    UseInSituIfUsedInsteadOfAC = 1 << 4,
    // Names callers use
    KeepMissingDataAsMissingData = 1 << 5,
    UsePureToneFrequenciesOnly = 1 << 6,
    PlainToneEquivalence = 1 << 7,
    IncludeSwitches = 1 << 8,
    FittingLimitsApplied = 1 << 9,
    // Names callers use
    NoCorrection = None,
}

/// <summary>
/// Method used to estimate UCL
/// </summary>
public enum UCLEstimationMethod
{
    // UCL is calculated by adding a delta to the pure tone BC sensorineural threshold
    BasedOnBCSensorineural,
    
    // UCL is calculated for NH default with various fractions of uncomfortability
    BasedOnUCLForNormalHearing,

    // No UCL estimation. UCL is equal to the measured values
    None,

    // Names the callers use for the two estimations
    AutomaticEstimate = BasedOnBCSensorineural,
    NormalHearingBased = BasedOnUCLForNormalHearing,
    EstimatedFromThresholds = BasedOnBCSensorineural
}

/// <summary>
/// Handling different AudiogramProcessing configurations for the methods below
/// Fx methods for GetAC and GetUCL and more.
/// </summary>
[DataContract]
public class AudiogramProcessingConfiguration
{
    /// <summary>
    /// Denotes what kind of measured types to include. Used in the GetMeasuredValidatedAudiograms method
    /// </summary>
    [DataMember(Order = 10)]
    public AudiogramMeasurementTag[] ValidAudiogramMeasurementTags { get; set; }

    /// <summary>
    /// Different processing flags
    /// </summary>
    [DataMember(Order = 20)]
    public ProcessingFlags ProcessingFlags { get; set; }

    /// <summary>
    /// Method used in GetUCL for making estimations
    /// </summary>
    [DataMember(Order = 30)]
    public UCLEstimationMethod UCLEstimationMethod { get; set; }
}

/// <summary>
/// Extensions methods to the <see cref="ProcessingFlags"/> flags
/// </summary>
public static class ProcessingTypesExtension
{
    /// <summary>
    /// Do complex audiogram processing. Add, process audiogram for reversed threshold shift etc.
    /// </summary>
    /// <param name="configuration">configuration to examine for the 'MakeAudiogramComplete' flag</param>
    public static bool HasMakeAudiogramComplete(this AudiogramProcessingConfiguration configuration)
    {
        // Check the flag value
        return configuration.ProcessingFlags.HasFlag(ProcessingFlags.MakeAudiogramComplete);
    }

    /// <summary>
    /// Indicates if UseInSituAudiogram attribute should be taken into account for applying In-Situ levels or not. In some cases, even though available, it should be ignored e.g. for showing patients this may not be desirable
    /// </summary>
    /// <param name="configuration">configuration to examine for the 'IgnoreUseInSituAudiogram' flag</param>
    public static bool HasIgnoreUseInSituAudiogramAttribute(this AudiogramProcessingConfiguration configuration)
    {
        // Check the flag value
        return configuration.ProcessingFlags.HasFlag(ProcessingFlags.IgnoreUseInSituAudiogram);
    }

    /// <summary>
    /// Indicates if ApplyOnlyABRCorrection attribute should be taken into account for applying only ABR correction or not. This means that any other corrections like Occlusion correction or Masking Level correction is not applied
    /// </summary>
    /// <param name="configuration">configuration to examine for the 'ApplyOnlyABRCorrection' flag</param>
    public static bool HasApplyOnlyABRCorrectionAttribute(this AudiogramProcessingConfiguration configuration)
    {
        // Check the flag value
        return configuration.ProcessingFlags.HasFlag(ProcessingFlags.ApplyOnlyABRCorrection);
    }
}
