using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

/// <summary>
/// APIs to call depending on the feature type:
/// GetStreamingBandGainsAsync, SetStreamingBandGainsAsync
/// GetTinnitusBandAttenuationAsync, SetTinnitusBandAttenuationAsync
/// GetNoiseSuppressionBoostAsync, SetNoiseSuppressionBoostAsync
/// </summary>
[DataContract]
public enum LegacyRemoteControlFeatureType
{
    /// <summary>
    /// Members have implicit values, so inserting one in the middle shifts the serialized numbers
    /// of the ones after it.
    /// </summary>
    [EnumMember]
    NoiseSuppressionBoost,

    [EnumMember]
    StreamingEqualizerSettings,

    [EnumMember]
    TinnitusEqualizerSettings,
    StreamingEqualizer,
    TinnitusEqualizer,
}
