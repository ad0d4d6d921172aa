namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

/// <summary>
/// The sound tools the toolbox offers.
/// </summary>
public enum FeatureType
{
    Mute,
    VolumeMute,
    VolumeMergedSplit,
    VolumeOffsetSplit,
    StreamingEqualiser,
    Mic,
    RemoteMicrophone,
    MicEqualiser,
    SoundBooster,
    SpeechBooster,
    SoundModulation,
    TinnitusEqualiser,
    TinnitusModulation,
    StreamingDevices,
    Auracast
}
