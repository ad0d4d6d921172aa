namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

/// <summary>
/// The sound tools the toolbox offers. The core's entries and the UI's tiles name some tools differently: the names
/// at the end stand for the same tools as the ones they are set to.
/// </summary>
public enum FeatureType
{
    Mute,
    VolumeMergedSplit,
    StreamingEqualiser,
    Mic,
    MicEqualiser,
    SoundBooster,
    SoundModulation,
    TinnitusEqualiser,
    StreamingDevices,
    Auracast,
    VolumeMute = Mute,
    VolumeOffsetSplit = VolumeMergedSplit,
    RemoteMicrophone = Mic,
    SpeechBooster = SoundBooster,
    TinnitusModulation = SoundModulation
}
