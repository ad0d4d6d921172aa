/*
 * Gathers HAL updates into one observable per kind: program, volume, mute, tinnitus, battery,
 * streaming, sound booster, equaliser gains and Auracast. ILegacyEventSource and IMfdEventSource
 * both extend it, and each adds SubscribeToEvents.
 */
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks;

internal interface IHalEventAggregator
{
    IObservable<HalSelectedProgram> ProgramObservable { get; }

    IObservable<HalAvailablePrograms> AvailableProgramsObservable { get; }

    IObservable<HalVolumeLevel> VolumeLevelObservable { get; }

    IObservable<HalMuteState> MuteObservable { get; }

    IObservable<HalTinnitusModulation> ModulationObservable { get; }

    /// <summary>
    /// Uses the same element type as IBatteryCallbackProcessor.BatteryStateObservable.
    /// </summary>
    IObservable<HalBatteryState> BatteryStateObservable { get; }

    /// <summary>
    /// Streaming state, quality and device use the same types that IHiStateCallbackProcessor
    /// exposes.
    /// </summary>
    IObservable<HalStreamingState> StreamingStateObservable { get; }

    IObservable<HalStreamingQuality> StreamingQualityObservable { get; }

    IObservable<HalVolumeRanges> VolumeRangesObservable { get; }

    IObservable<HalSoundBoosterState> SoundBoosterStateObservable { get; }

    IObservable<HalStreamingBandGainsState> StreamingBandGainsObservable { get; }

    IObservable<HalMicrophoneBandGainsState> MicrophoneBandGainsObservable { get; }

    IObservable<HalStreamingDevice> StreamingDeviceObservable { get; }

    /** auracast */

    public IObservable<HalAuracastError> AuracastErrorObservable { get; }

    public IObservable<HalAuracastSourceAvailable> AuracastSourceAvailableObservable { get; }

    public IObservable<HalAuracastScanningStopped> AuracastScanningStoppedObservable { get; }
}
