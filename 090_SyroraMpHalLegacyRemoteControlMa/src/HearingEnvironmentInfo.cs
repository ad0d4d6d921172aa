/*
 * Three data contract shapes for hearing environment snapshots. All three start with
 * FrequencyUpdateMode, SoundScape and UpdateFrequency and then differ in payload. Version 6
 * carries scalar broadband and narrowband measures, and version 7 carries arrays of level,
 * signal-to-noise and noise estimates. Version 8 carries voice detector values, double noise and
 * signal-to-noise arrays, an A-weighted level and a nested feedback descriptor. Nothing converts
 * between versions; each one arrives through its own changed event.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public class HearingEnvironmentInfoVersion6
{
    [DataMember]
    public FrequencyUpdateMode FrequencyUpdateMode { get; set; }

    [DataMember]
    public SoundScape SoundScape { get; set; }

    [DataMember]
    public int UpdateFrequency { get; set; }

    [DataMember]
    public double InputBroadbandLevel { get; set; }

    [DataMember]
    public double InputBroadbandNoiseFloor { get; set; }

    [DataMember]
    public double InputBroadbandModulationIndex { get; set; }

    [DataMember]
    public double InputBroadbandSignalToNoiseRatio { get; set; }

    [DataMember]
    public double NarrowbandSNR { get; set; }

    [DataMember]
    public double NarrowbandDirectionalGain { get; set; }

    [DataMember]
    public double NarrowbandBetaActivityLevel { get; set; }

    [DataMember]
    public double NarrowbandNoiseReductionLevel { get; set; }
}

[DataContract]
public class HearingEnvironmentInfoVersion7
{
    [DataMember]
    public FrequencyUpdateMode FrequencyUpdateMode { get; set; }

    [DataMember]
    public SoundScape SoundScape { get; set; }

    [DataMember]
    public int UpdateFrequency { get; set; }

    /// <summary>
    /// The class fixes no array length, and an array that is never set stays null.
    /// </summary>
    [DataMember]
    public int[] LevelEstimates { get; set; }

    [DataMember]
    public double[] SignalToNoiseRatioEstimates { get; set; }

    /// <summary>
    /// These noise estimates are int here but double in version 8, so copying between the two needs
    /// a conversion.
    /// </summary>
    [DataMember]
    public int[] NoiseLevelEstimates { get; set; }
}

[DataContract]
public class HearingEnvironmentInfoVersion8
{
    [DataMember]
    public FrequencyUpdateMode FrequencyUpdateMode { get; set; }

    [DataMember]
    public SoundScape SoundScape { get; set; }

    [DataMember]
    public int UpdateFrequency { get; set; }

    [DataMember]
    public double VoiceDetector { get; set; }

    [DataMember]
    public double OwnVoiceDetector { get; set; }

    [DataMember]
    public double[] NoiseLevelEstimates { get; set; }

    [DataMember]
    public double AWeightedLevelEstimate { get; set; }

    [DataMember]
    public double[] SignalToNoiseRatioEstimates { get; set; }

    /// <summary>
    /// Nests both the online and the per-path feedback descriptors, and either may be null.
    /// </summary>
    [DataMember]
    public FeedbackManagerDescriptor FeedbackManagerDescriptor { get; set; }
}
