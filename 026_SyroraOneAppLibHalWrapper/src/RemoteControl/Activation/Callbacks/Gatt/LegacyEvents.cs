/*
 * Bridges the legacy remote control manager's .NET events into Rx observables of HAL event DTOs.
 * Each public observable is a read-only view over a private Subject. Each private handler turns
 * the legacy event arguments into one or two DTOs and pushes them with OnNext. Nothing flows until
 * SubscribeToEvents attaches the handlers to the manager. Because subjects are hot, subscribers
 * see only events raised after they subscribe. Streaming quality and the three Auracast
 * observables are backed by Observable.Empty, so this source completes them at once with no
 * values.
 */
using System.Reactive.Linq;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus;
using System.Reactive;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;

using VolumeRanges = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeRanges;
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Gatt;

// ReSharper disable once InconsistentNaming
// Reason: according to coding guideline - 2.3.1 Pascal case for types.
#pragma warning disable IDE1006
/// <summary>
/// Represents the GATT (Generic Attribute Profile) events related to remote control functionality for hearing instruments.
/// Implements event aggregation for legacy remote control manager events.
/// </summary>
public sealed class LegacyEvents : ILegacyEventSource, IHalEventAggregator
{
    // ReSharper restore InconsistentNaming
#pragma warning restore IDE1006
    private readonly ILegacyRemoteControlManager _legacyRemoteControlManager;
    /// <summary>
    /// Holds SetupEventSubscriptions as a lazily produced delegate; Lazy caches only the delegate,
    /// so the handlers are attached by invoking the value, not by creating it.
    /// </summary>
    private readonly Lazy<Action> _eventSubscribe;
    
    // Subject instances
    private readonly Subject<HalSelectedProgram> _programSubject = new();
    /// <summary>
    /// One Subject per event kind: handlers push into them, and the constructor wraps each so that
    /// callers can subscribe but not push.
    /// </summary>
    private readonly Subject<HalAvailablePrograms> _availableProgramsSubject = new();
    private readonly Subject<HalVolumeLevel> _volumeLevelSubject = new();
    private readonly Subject<HalMuteState> _muteSubject = new();
    private readonly Subject<HalTinnitusModulation> _modulationSubject = new();
    private readonly Subject<HalBatteryState> _batteryStateSubject = new();
    private readonly Subject<HalStreamingState> _streamingStateSubject = new();
    private readonly Subject<HalVolumeRanges> _volumeRangesSubject = new();
    private readonly Subject<HalSoundBoosterState> _boosterStateSubject = new();
    private readonly Subject<HalStreamingBandGainsState> _streamingBandGainsSubject = new();
    private readonly Subject<HalMicrophoneBandGainsState> _microphoneBandGainsSubject = new();
    private readonly Subject<HalStreamingDevice> _streamingDeviceChangedSubject = new();
    
    public LegacyEvents(
        ILegacyRemoteControlManager legacyRemoteControlManager)
    {
        _legacyRemoteControlManager = legacyRemoteControlManager;
        // ExecutionAndPublication lets only one thread run the factory that produces the delegate.
        _eventSubscribe = new Lazy<Action>(() => SetupEventSubscriptions,
            LazyThreadSafetyMode.ExecutionAndPublication);
        // AsObservable hides the Subject type, so consumers cannot cast back to it and call
        // OnNext.
        ProgramObservable = _programSubject.AsObservable();
        AvailableProgramsObservable = _availableProgramsSubject.AsObservable();
        VolumeLevelObservable = _volumeLevelSubject.AsObservable();
        MuteObservable = _muteSubject.AsObservable();
        ModulationObservable = _modulationSubject.AsObservable();
        BatteryStateObservable = _batteryStateSubject.AsObservable();
        VolumeRangesObservable = _volumeRangesSubject.AsObservable();
        StreamingStateObservable = _streamingStateSubject.AsObservable();
        // Observable.Empty completes immediately for every subscriber and never emits, so no
        // streaming quality ever comes from this source.
        StreamingQualityObservable = Observable.Empty<HalStreamingQuality>();
        SoundBoosterStateObservable = _boosterStateSubject.AsObservable();
        StreamingBandGainsObservable = _streamingBandGainsSubject.AsObservable();
        MicrophoneBandGainsObservable = _microphoneBandGainsSubject.AsObservable();
        StreamingDeviceObservable = _streamingDeviceChangedSubject.AsObservable();
        // The Auracast error, source and scanning-stopped observables likewise complete at once
        // without any value.
        AuracastErrorObservable = Observable.Empty<HalAuracastError>();
        AuracastSourceAvailableObservable = Observable.Empty<HalAuracastSourceAvailable>();
        AuracastScanningStoppedObservable = Observable.Empty<HalAuracastScanningStopped>();
    }

    public IObservable<HalSelectedProgram> ProgramObservable { get; }
    public IObservable<HalAvailablePrograms> AvailableProgramsObservable { get; }
    public IObservable<HalVolumeLevel> VolumeLevelObservable { get; }
    public IObservable<HalMuteState> MuteObservable { get; }
    public IObservable<HalTinnitusModulation> ModulationObservable { get; }
    public IObservable<HalBatteryState> BatteryStateObservable { get; }
    public IObservable<HalStreamingState> StreamingStateObservable { get; }
    public IObservable<HalStreamingQuality> StreamingQualityObservable { get; }
    public IObservable<HalVolumeRanges> VolumeRangesObservable { get; }
    public IObservable<HalSoundBoosterState> SoundBoosterStateObservable { get; }
    public IObservable<HalStreamingBandGainsState> StreamingBandGainsObservable { get; }
    public IObservable<HalStreamingDevice> StreamingDeviceObservable { get; }
    public IObservable<HalAuracastError> AuracastErrorObservable { get; }
    public IObservable<HalAuracastSourceAvailable> AuracastSourceAvailableObservable { get; }
    public IObservable<HalAuracastScanningStopped> AuracastScanningStoppedObservable { get; }
    public IObservable<HalMicrophoneBandGainsState> MicrophoneBandGainsObservable { get; }

    /// <summary>
    /// Subscribes to all GATT remote control events.
    /// </summary>
    public void SubscribeToEvents()
    {
        // The first call creates the Lazy value and invokes it, attaching every handler; later
        // calls find IsValueCreated true and skip, so repeated sequential calls do not add
        // handlers twice.
        if (!_eventSubscribe.IsValueCreated)
        {
            _eventSubscribe.Value();
        }
    }

    /// <summary>
    /// Attaches nine handlers. Each runs on whichever thread raises the manager's event and calls
    /// OnNext synchronously, so subscriber code runs on that same thread.
    /// </summary>
    private void SetupEventSubscriptions()
    {
        _legacyRemoteControlManager.BatteryInfoChangedEvent += BatteryInfoChanged;
        _legacyRemoteControlManager.NoiseSuppressionBoostChangedEvent += NoiseSuppressionBoostChanged;
        _legacyRemoteControlManager.ProgramChangedEvent += ProgramChanged;
        _legacyRemoteControlManager.ProgramInfoVersionChangedEvent += ProgramInfoVersionChanged;
        _legacyRemoteControlManager.StreamingBandGainsChangedEvent += StreamingBandGainsChanged;
        _legacyRemoteControlManager.StreamingStateChangedEvent += StreamingStateChanged;
        _legacyRemoteControlManager.VolumeChangedEvent += VolumeChanged;
        _legacyRemoteControlManager.VolumeRangesChangedEvent += VolumeRangesChanged;
        _legacyRemoteControlManager.TinnitusModulationChangedEvent += TinnitusModulationChanged;
    }

    private void TinnitusModulationChanged(object? sender, TinnitusModulationChangedEventArgs e)
    {
        // When FromGattModulationInfo yields null, the event is dropped and subscribers see
        // nothing.
        var modulation =  e.ModulationInfo.FromGattModulationInfo();
        if (modulation == null)
        {
            return;
        }
        _modulationSubject.OnNext(new HalTinnitusModulation(e.Port, modulation.ModulationType, modulation.IsChangeable));
    }
    
    private void ProgramChanged(object? sender, ProgramChangedEventArgs e)
    {
        _programSubject.OnNext(new HalSelectedProgram(e.Port, e.ProgramId));
    }
    
    private void ProgramInfoVersionChanged(object? sender, ProgramInfoVersionChangedEventArgs e)
    {
        // Only e.Port goes into the emitted event; nothing else from the arguments is forwarded.
        _availableProgramsSubject.OnNext(new HalAvailablePrograms(e.Port));
    }
    
    private void VolumeChanged(object? sender, VolumeChangedEventArgs e)
    {
        // One legacy volume change yields two emissions, volume level first and mute state second,
        // both tagged with the same mapped source. A subscriber to mute alone therefore still sees
        // every volume change.
        _volumeLevelSubject.OnNext(new HalVolumeLevel(e.Port, e.Volume.Volume, e.Volume.Source.ToOneAppHalModel()));
        _muteSubject.OnNext(new HalMuteState(e.Port, e.Volume.Muted, e.Volume.Source.ToOneAppHalModel()));
    }
    
    private void BatteryInfoChanged(object? sender, BatteryInfoChangedEventArgs e)
    {
        // Only BatteryInfo.Level is used; CreateWithLevel sets the other five fields to null.
        _batteryStateSubject.OnNext(HalBatteryState.CreateWithLevel(e.Port, e.BatteryInfo.Level));
    }
    
    private void NoiseSuppressionBoostChanged(object? sender, NoiseSuppressionBoostChangedEventArgs e)
    {
        _boosterStateSubject.OnNext(new HalSoundBoosterState(e.Port, e.Enabled));
    }
    
    private void StreamingBandGainsChanged(object? sender, StreamingBandGainsChangedEventArgs e)
    {
        // The BandGainsDb array reference passes through unchanged.
        _streamingBandGainsSubject.OnNext(new HalStreamingBandGainsState(e.Port, e.BandGainsDb));
    }
    
    private void StreamingStateChanged(object? sender, StreamingStateChangedEventArgs e)
    {
        // Converts by enum name: ToString gives the legacy member's name, and TryParse looks for a
        // GattStreamingState member with exactly that name (matching is case-sensitive by default)
        // before MapToStreamingState translates it to the contracts type.
        if(Enum.TryParse<GattStreamingState>(e.StreamingState.StreamingState.ToString(), out var convertedState))
        {
            _streamingStateSubject.OnNext(new HalStreamingState(e.Port, convertedState.MapToStreamingState()));
        }
        else
        {
            // Names with no match are reported as StreamingState.Other rather than dropped, so
            // each legacy event still yields exactly one state emission.
            _streamingStateSubject.OnNext(new HalStreamingState(e.Port, Hal.RemoteControl.Contracts.Streaming.StreamingState.Other));
        }
        // A device event follows every state event, whether or not the state parsed. It carries
        // LastUsedTvaBluetoothAddress and no device handle.
        _streamingDeviceChangedSubject.OnNext(new HalStreamingDevice(e.Port, e.StreamingState.LastUsedTvaBluetoothAddress));
    }
    
    private void VolumeRangesChanged(object? sender, VolumeRangesChangedEventArgs e)
    {
        // Packs three min/max pairs in a fixed order: general volume, tinnitus volume, then
        // streaming volume.
        _volumeRangesSubject.OnNext(new HalVolumeRanges(e.Port,
            new VolumeRanges(e.Ranges.MinVolume, e.Ranges.MaxVolume),
            new VolumeRanges(e.Ranges.TinnitusMinVolume, e.Ranges.TinnitusMaxVolume),
            new VolumeRanges(e.Ranges.StreamingMinVolume, e.Ranges.StreamingMaxVolume))
        );
    }
}
