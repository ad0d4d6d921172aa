/*
 * Turns hearing-instrument notifications from two HAL event sources, a legacy one and an MFD one,
 * into a single stream of remote-control HiEvent records. Each private stream property merges the
 * matching observable from both sources and maps each raw event to a contract event. Each contract
 * event is tagged with the side that the session state tracker resolves from the event's port. The
 * constructor merges all sixteen typed streams into one observable, and Subscribe attaches
 * observers to it. Nothing is filtered or deduplicated, so any event emitted by either source is
 * passed on.
 */
using System;
using System.Reactive.Linq;

using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks;

internal sealed class HiEventNotifier : IHiEventNotifier
{
    public HiEventNotifier(ILegacyEventSource legacyEvents, IMfdEventSource mfdEvents,
        ISessionStateTracker sessionStateTracker)
    {
        _legacyEvents = legacyEvents;
        _mfdEvents = mfdEvents;
        _sessionStateTracker = sessionStateTracker;
        // The field assignments above must come first. Each stream property reads _legacyEvents
        // and _mfdEvents when it is evaluated, so building the merge earlier would dereference
        // null fields. Here the pipeline is only composed, and nothing subscribes to the HAL
        // sources until Subscribe is called.
        _allEvents = Observable.Merge<HiEvent>(
            SelectedProgramEvents, AvailableProgramsEvents,
            VolumeRangesEvents, VolumeEvents, MuteEvents, ModulationEvents,
            SoundBoosterEvents,
            StreamingDeviceEvents, StreamingStateEvents, StreamingQualityEvents,
            StreamingBandGainsEvents,
            MicrophoneBandGainsEvents,
            BatteryStateEvents,
            AuracastErrorEvents, AuracastSourceAvailableEvents, AuracastScanningStoppedEvents
        );
    }

    /// <summary>
    /// Each call subscribes the observer to every merged source anew, so two observers mean two
    /// sets of subscriptions to the HAL observables. Disposing the returned handle detaches this
    /// observer from all of them. Under Rx Merge rules, an error from any one source ends the whole
    /// stream for that observer.
    /// </summary>
    public IDisposable Subscribe(IObserver<HiEvent> observer)
    {
        return _allEvents.Subscribe(observer);
    }

    /// <summary>
    /// The side is looked up inside Select as each event arrives. It therefore reflects the
    /// instruments selected at that moment, not at construction time.
    /// </summary>
    private IObservable<SelectedProgramEvent> SelectedProgramEvents =>
        Observable.Merge(_legacyEvents.ProgramObservable, _mfdEvents.ProgramObservable)
            .Select(programEvent => new SelectedProgramEvent(GetSide(programEvent.HiPort), programEvent.ProgramId));

    /// <summary>
    /// Only the side is carried over. Anything else on the raw event is not passed on to observers.
    /// </summary>
    private IObservable<AvailableProgramsEvent> AvailableProgramsEvents =>
        Observable.Merge(_legacyEvents.AvailableProgramsObservable, _mfdEvents.AvailableProgramsObservable)
            .Select(programStateEvent => new AvailableProgramsEvent(GetSide(programStateEvent.HiPort)));

    /// <summary>
    /// The HAL volume source is converted with ToRemoteControlVolumeSource, as in MuteEvents below,
    /// so both events report their source in the same contract type.
    /// </summary>
    private IObservable<VolumeEvent> VolumeEvents =>
        Observable.Merge(_legacyEvents.VolumeLevelObservable, _mfdEvents.VolumeLevelObservable)
            .Select(volumeEvent => new VolumeEvent(GetSide(volumeEvent.HiPort), volumeEvent.Level,
                volumeEvent.HalVolumeSource.ToRemoteControlVolumeSource()));

    private IObservable<MuteEvent> MuteEvents =>
        Observable.Merge(_legacyEvents.MuteObservable, _mfdEvents.MuteObservable)
            .Select(muteEvent => new MuteEvent(GetSide(muteEvent.HiPort), muteEvent.IsMuted,
                muteEvent.HalVolumeSource.ToRemoteControlVolumeSource()));

    private IObservable<TinnitusModulationChangeEvent> ModulationEvents =>
        Observable.Merge(_legacyEvents.ModulationObservable, _mfdEvents.ModulationObservable)
            .Select(modulationEvent => new TinnitusModulationChangeEvent(GetSide(modulationEvent.HiPort),
                modulationEvent.Modulation, modulationEvent.IsChangeable));

    /// <summary>
    /// The main, tinnitus and streaming range sets are passed through unchanged, in that order.
    /// </summary>
    private IObservable<VolumeRangesEvent> VolumeRangesEvents =>
        Observable.Merge(_legacyEvents.VolumeRangesObservable, _mfdEvents.VolumeRangesObservable)
            .Select(ranges =>
                new VolumeRangesEvent(GetSide(ranges.HiPort), ranges.MainRanges, ranges.TinnitusRanges,
                    ranges.StreamingRanges));

    private IObservable<SoundBoosterEvent> SoundBoosterEvents =>
        Observable.Merge(_legacyEvents.SoundBoosterStateObservable, _mfdEvents.SoundBoosterStateObservable)
            .Select(halEvent => new SoundBoosterEvent(GetSide(halEvent.HiPort), halEvent.IsEnabled));

    private IObservable<StreamingStateEvent> StreamingStateEvents =>
        Observable.Merge(_legacyEvents.StreamingStateObservable, _mfdEvents.StreamingStateObservable)
            .Select(halEvent => new StreamingStateEvent(GetSide(halEvent.HiPort), halEvent.State));

    private IObservable<StreamingDeviceEvent> StreamingDeviceEvents =>
        Observable.Merge(_legacyEvents.StreamingDeviceObservable, _mfdEvents.StreamingDeviceObservable)
            .Select(halEvent => new StreamingDeviceEvent(GetSide(halEvent.HiPort), halEvent.MacAddress,
                halEvent.DeviceHandle));

    private IObservable<StreamingQualityEvent> StreamingQualityEvents =>
        Observable.Merge(_legacyEvents.StreamingQualityObservable, _mfdEvents.StreamingQualityObservable)
            .Select(halEvent => new StreamingQualityEvent(GetSide(halEvent.HiPort), halEvent.Quality));

    private IObservable<StreamingBandGainsEvent> StreamingBandGainsEvents =>
        Observable.Merge(_legacyEvents.StreamingBandGainsObservable, _mfdEvents.StreamingBandGainsObservable)
            .Select(bandGainsEvent => new StreamingBandGainsEvent(GetSide(bandGainsEvent.HiPort), bandGainsEvent.BandGains));

    private IObservable<MicrophoneBandGainsEvent> MicrophoneBandGainsEvents =>
        Observable.Merge(_legacyEvents.MicrophoneBandGainsObservable, _mfdEvents.MicrophoneBandGainsObservable)
            .Select(halEvent => new MicrophoneBandGainsEvent(GetSide(halEvent.HiPort), halEvent.BandGains));

    /// <summary>
    /// All six battery values are copied one-to-one by position. Swapping two of the bool arguments
    /// would still compile but would mislabel BatteryLow, IsDischarging or ChargingDone.
    /// </summary>
    private IObservable<BatteryStateEvent> BatteryStateEvents =>
        Observable.Merge(_legacyEvents.BatteryStateObservable, _mfdEvents.BatteryStateObservable)
            .Select(halEvent => new BatteryStateEvent(
                GetSide(halEvent.HiPort), halEvent.Level, halEvent.FastAvgCurrentDraw, halEvent.RemainingCharge,
                halEvent.BatteryLow, halEvent.IsDischarging, halEvent.ChargingDone));

    private IObservable<AuracastErrorEvent> AuracastErrorEvents =>
        Observable.Merge(_legacyEvents.AuracastErrorObservable, _mfdEvents.AuracastErrorObservable)
            .Select(halEvent => new AuracastErrorEvent(GetSide(halEvent.HiPort), halEvent.ErrorCode));

    private IObservable<AuracastSourceAvailableEvent> AuracastSourceAvailableEvents =>
        Observable.Merge(_legacyEvents.AuracastSourceAvailableObservable, _mfdEvents.AuracastSourceAvailableObservable)
            .Select(halEvent => new AuracastSourceAvailableEvent(GetSide(halEvent.HiPort), halEvent.SourceIdx));

    private IObservable<AuracastScanningStoppedEvent> AuracastScanningStoppedEvents =>
        Observable.Merge(_legacyEvents.AuracastScanningStoppedObservable, _mfdEvents.AuracastScanningStoppedObservable)
            .Select(halEvent => new AuracastScanningStoppedEvent(GetSide(halEvent.HiPort), halEvent.Reason));

    /// <summary>
    /// Composed once in the constructor and shared by every Subscribe call; it holds no events
    /// itself.
    /// </summary>
    private readonly IObservable<HiEvent> _allEvents;
    private readonly ILegacyEventSource _legacyEvents;
    private readonly IMfdEventSource _mfdEvents;
    private readonly ISessionStateTracker _sessionStateTracker;

    /// <summary>
    /// Reads CurrentState on every call, so a change in the selected instruments between events is
    /// picked up without rebuilding the pipeline. An exception thrown here is raised inside a
    /// Select selector, so Rx forwards it as OnError and the stream ends for that observer.
    /// </summary>
    private Side GetSide(string port)
    {
        return _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetSideByPort(port);
    }
}
