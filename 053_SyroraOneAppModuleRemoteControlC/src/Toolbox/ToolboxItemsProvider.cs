/*
 * Builds the fixed set of toolbox tiles once and keeps their selection, enabled state and mute
 * label in step with the instruments. The constructor fills the list, then subscribes to trackers
 * for sound booster, remote mic, streaming, session status, volume split, the three volume
 * streams, volume source and mic band gains. Each subscription observes on the main scheduler and
 * updates tiles found through GetToolboxItem. The mute tile is shared: streaming-state and
 * volume-source changes both recompute its enabled state, and mute and source changes both set its
 * selection, so the latest event wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
// using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Session;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Microphone;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

internal class ToolboxItemsProvider : IToolboxItemsProvider
{
    private readonly ILocalizer _localizer;

    /// <summary>
    /// Holds one item per feature added in IntializeItems. Nothing removes or replaces them, so a
    /// returned item stays the live instance these handlers update.
    /// </summary>
    private readonly List<ToolboxItem> _toolboxItems = new();

    private readonly IStreamingStateTracker _streamingStateTracker;

    private readonly IVolumeTracker _volumeTracker;

    private readonly IVolumeSourceTracker _volumeSourceTracker;

    public ToolboxItemsProvider(ISoundBoosterTracker soundBoosterTracker, IRemoteMicTracker remoteMicTracker, IStreamingStateTracker streamingStateTracker, IVolumeTracker volumeTracker, ISessionStateTracker sessionStateTracker, IVolumeSplitTracker volumeSplitTracker, IVolumeSourceTracker volumeSourceTracker, ILocalizer localizer, IMicrophoneBandGainsTracker microphoneBandGainsTracker)
    {
        _streamingStateTracker = streamingStateTracker;
        _volumeTracker = volumeTracker;
        _volumeSourceTracker = volumeSourceTracker;
        _localizer = localizer;
        // Items must exist before any subscription fires, since every handler looks its tile up
        // and GetToolboxItem throws when none matches.
        IntializeItems();
        soundBoosterTracker.SoundBoosterChangedObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnSoundBoosterChanged);
        remoteMicTracker.RemoteMicChangedObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(state => OnPhoneMicChanged(state.State));
        streamingStateTracker.StreamingStateChangedObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnStreamingStateChanged);
        // The merge/split tile is enabled only while every instrument is activated and none is in
        // its charger; one instrument in a charger disables it.
        sessionStateTracker.Select(s => s.AllInstrumentsStatusMeet(c => c.Is<ActivatedStatus>() && !c.Is<InChargerStatus>())).ObserveOn(RxApp.MainThreadScheduler).Subscribe(areActivated =>
        {
            GetToolboxItem(FeatureType.VolumeMergedSplit).IsEnabled = areActivated;
        });
        volumeSplitTracker.IsSplitChangedObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(isSplit =>
        {
            GetToolboxItem(FeatureType.VolumeMergedSplit).IsSelected = isSplit;
        });
        // The three volume streams merge into one stream of AllMuted flags, so OnMuteChanged
        // cannot tell which source an emission came from and checks that itself.
        volumeTracker.MainVolumeObservable.Merge(volumeTracker.StreamingVolumeObservable).Merge(volumeTracker.TinnitusVolumeObservable).Select(v => v.AllMuted).ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnMuteChanged);
        volumeSourceTracker.ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnVolumeSourceChanged);
        microphoneBandGainsTracker.BandGainsChangedObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnMicrophoneBandGainsChanged);
    }

    private void IntializeItems()
    {
        // Each FeatureType is added once, so the First lookup in GetToolboxItem is unambiguous;
        // Auracast is not among them.
        _toolboxItems.Add(new ToolboxItem(FeatureType.StreamingEqualiser, _localizer.GetString("RemoteControl_ToolboxItem_StreamingEqualiser")));
        _toolboxItems.Add(new ToolboxItem(FeatureType.Mic, _localizer.GetString("RemoteControl_ToolboxItem_RemoteMicrophone")));
        _toolboxItems.Add(new ToolboxItem(FeatureType.MicEqualiser, _localizer.GetString("RemoteControl_ToolboxItem_MicEqualiser")));
        _toolboxItems.Add(new ToolboxItem(FeatureType.SoundBooster, _localizer.GetString("RemoteControl_ToolboxItem_SpeechBooster")));
        _toolboxItems.Add(new ToolboxItem(FeatureType.SoundModulation, _localizer.GetString("RemoteControl_ToolboxItem_SoundModulation")));
        _toolboxItems.Add(new ToolboxItem(FeatureType.TinnitusEqualiser, _localizer.GetString("RemoteControl_ToolboxItem_TinnitusEqualiser")));
        _toolboxItems.Add(new ToolboxItem(FeatureType.VolumeMergedSplit, _localizer.GetString("RemoteControl_ToolboxItem_Unmerge")));
        // The mute label's format slot is filled with an empty string until OnVolumeSourceChanged
        // supplies the source name.
        _toolboxItems.Add(new ToolboxItem(FeatureType.Mute, string.Format(_localizer.GetString("RemoteControl_ToolboxItem_Mute"), string.Empty)));
        _toolboxItems.Add(new ToolboxItem(FeatureType.StreamingDevices, _localizer.GetString("RemoteControl_ToolboxItem_StreamingDevices")));
    }

    public ToolboxItem GetToolboxItem(FeatureType type)
    {
        // First throws InvalidOperationException for a FeatureType not added in IntializeItems,
        // for example Auracast.
        return _toolboxItems.First(z => z.FeatureType == type);
    }

    private void OnSoundBoosterChanged(bool isEnabled)
    {
        GetToolboxItem(FeatureType.SoundBooster).IsSelected = isEnabled;
    }

    private void OnPhoneMicChanged(PhoneMicState state)
    {
        GetToolboxItem(FeatureType.Mic).IsSelected = state == PhoneMicState.Active;
    }

    private void OnStreamingStateChanged(StreamingStateMergedModel state)
    {
        // Any streaming on any side marks both the streaming equaliser and streaming devices tiles
        // selected.
        var deviceStreamingActive = state.IsAnyStreamingActiveOnAnySide();
        GetToolboxItem(FeatureType.StreamingEqualiser).IsSelected = deviceStreamingActive;
        GetToolboxItem(FeatureType.StreamingDevices).IsSelected = deviceStreamingActive;

        // Mute is enabled when the source is Main, or when device streaming runs on all sides with
        // no phone streaming on any side. Example: source Streaming with device streaming on the
        // left only gives false.
        GetToolboxItem(FeatureType.Mute).IsEnabled = (
                    !state.IsPhoneStreamingActiveOnAnySide() &&
                    state.IsDeviceStreamingActiveOnAllSides()
                )  ||
                    _volumeSourceTracker.Current == VolumeSource.Main;

        // For the tinnitus source this rule is replaced: mute depends only on phone streaming
        // being absent on every side.
        if (_volumeSourceTracker.Current == VolumeSource.Tinnitus)
        {
            EnableMuteForTinnitus(state);
        }
    }

    private void EnableMuteForTinnitus(StreamingStateMergedModel streamingState)
    {
        GetToolboxItem(FeatureType.Mute).IsEnabled =
            !streamingState.IsPhoneStreamingActiveOnAnySide();
    }

    private void OnVolumeSourceChanged(VolumeSource volumeSource)
    {
        var toolboxMute = GetToolboxItem(FeatureType.Mute);
        // Selection comes from the new source's current AllMuted. An unknown source shows as
        // unselected and, below, gets an empty name.
        toolboxMute.IsSelected = volumeSource switch
        {
            VolumeSource.Main => _volumeTracker.CurrentMain.AllMuted,
            VolumeSource.Streaming => _volumeTracker.CurrentStreaming.AllMuted,
            VolumeSource.Tinnitus => _volumeTracker.CurrentTinnitus.AllMuted,
            _ => false
        };

        var toolboxMuteForSource = GetToolboxItem(FeatureType.Mute);
        toolboxMuteForSource.Name = volumeSource switch
        {
            VolumeSource.Main => string.Format(_localizer.GetString("RemoteControl_ToolboxItem_Mute"), _localizer.GetString("RemoteControl_ToolboxItemMute_SurroundingsType")),
            VolumeSource.Streaming => string.Format(_localizer.GetString("RemoteControl_ToolboxItem_Mute"), _localizer.GetString("RemoteControl_ToolboxItemMute_StreamingType")),
            VolumeSource.Tinnitus => string.Format(_localizer.GetString("RemoteControl_ToolboxItem_Mute"), _localizer.GetString("RemoteControl_ToolboxItemMute_TinnitusType")),
            _ => string.Empty
        };


        // Only the streaming source needs device streaming on all sides to enable mute. Main and
        // Tinnitus pass this check, and Tinnitus is then narrowed by the phone-streaming rule.
        GetToolboxItem(FeatureType.Mute).IsEnabled = volumeSource != VolumeSource.Streaming ||
                                                     _streamingStateTracker.Current.IsDeviceStreamingActiveOnAllSides();

        if (volumeSource == VolumeSource.Tinnitus)
        {
            EnableMuteForTinnitus(_streamingStateTracker.Current);
        }
    }

    private void OnMuteChanged(bool isMuted)
    {
        // An emission is accepted only if it equals the current source's own AllMuted. Example:
        // source Main with main unmuted drops a streaming emission of true, since false differs
        // from true. A matching emission from another source sets the same value, so it changes
        // nothing. Unknown sources return early.
        switch (_volumeSourceTracker.Current)
        {
            case VolumeSource.Main:
                if (_volumeTracker.CurrentMain.AllMuted != isMuted)
                    return;
                break;
            case VolumeSource.Streaming:
                if (_volumeTracker.CurrentStreaming.AllMuted != isMuted)
                    return;
                break;
            case VolumeSource.Tinnitus:
                if (_volumeTracker.CurrentTinnitus.AllMuted != isMuted)
                    return;
                break;
            default:
                return;
        }

        GetToolboxItem(FeatureType.Mute).IsSelected = isMuted;
    }

    private void OnMicrophoneBandGainsChanged(int[] gains)
    {
        // Any non-zero band gain marks the mic equaliser active; all zeros or an empty array leave
        // it unselected.
        var isMicEqualizerActive = Array.Exists(gains, x => x != 0);
        GetToolboxItem(FeatureType.MicEqualiser).IsSelected = isMicEqualizerActive;
    }
}
