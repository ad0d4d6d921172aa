/*
 * Turns taps on remote-control toolbox tiles into commands to the instruments or into UI flows.
 * TriggerToolboxItemChange pushes each tapped ToolboxItem into a subject. The constructor
 * subscribes to that subject, moves each item to the main scheduler and hands it to
 * ToggleFeatureAsync. That method switches on FeatureType. Mute and merge/split send volume values
 * through the volume dispatcher and then log tool usage. The equaliser, mic, sound booster and
 * streaming-device tiles start flows, Auracast runs the item's own action, and any other type
 * flips its selection. Trackers are read when each action runs, not when the tap is queued.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
// using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Session;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.Core.Root;
using Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Dispatchers;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

internal class ToolboxActionDispatcher : IToolboxActionDispatcher
{
    private readonly IVolumeTracker _volumeTracker;

    private readonly IVolumeSourceTracker _volumeSourceTracker;

    private readonly IProgramTracker _programTracker;

    private readonly IVolumeDispatcher _volumeDispatcher;

    private readonly IStreamingStateTracker _streamingStateTracker;

    private readonly IRemoteControlEntryFlow _remoteControlEntryFlow;

    private readonly IRemoteControlAnalyticsLogger _godzillaLogger;

    private readonly IVolumeSplitSetter _volumeSplitSetter;

    private readonly IVolumeSplitTracker _volumeSplitTracker;

    private readonly ISoundBoosterToolboxHandler _soundBoosterToolboxHandler;

    private readonly IAppLogger<ToolboxActionDispatcher> _logger;

    /// <summary>
    /// Decouples callers from the async handlers: callers only push items, and the pipeline built
    /// in the constructor does the work.
    /// </summary>
    private readonly ISubject<ToolboxItem> _toolboxItemTrigger = new Subject<ToolboxItem>();

    public ToolboxActionDispatcher(IVolumeTracker volumeTracker, IVolumeSourceTracker volumeSourceTracker, IProgramTracker programTracker, IVolumeDispatcher volumeDispatcher, IStreamingStateTracker streamingStateTracker, IRemoteControlEntryFlow remoteControlEntryFlow, IRemoteControlAnalyticsLogger godzillaLogger, IVolumeSplitSetter volumeSplitSetter, IVolumeSplitTracker volumeSplitTracker, ISoundBoosterToolboxHandler soundBoosterToolboxHandler, IAppLogger<ToolboxActionDispatcher> logger)
    {
        _volumeTracker = volumeTracker;
        _volumeSourceTracker = volumeSourceTracker;
        _programTracker = programTracker;
        _volumeDispatcher = volumeDispatcher;
        _streamingStateTracker = streamingStateTracker;
        _remoteControlEntryFlow = remoteControlEntryFlow;
        _godzillaLogger = godzillaLogger;
        _volumeSplitSetter = volumeSplitSetter;
        _volumeSplitTracker = volumeSplitTracker;
        _soundBoosterToolboxHandler = soundBoosterToolboxHandler;
        _logger = logger;
        // Items are handled on RxApp.MainThreadScheduler, so every handler and any IsSelected
        // change it makes runs on the UI thread. The subscription is not kept or disposed here.
        _toolboxItemTrigger.ObserveOn(RxApp.MainThreadScheduler).DoAsync(ToggleFeatureAsync).Subscribe();
    }

    public void TriggerToolboxItemChange(ToolboxItem item)
    {
        _toolboxItemTrigger.OnNext(item);
        // ObserveOn queues the item, so this entry can be written before the action has run;
        // completion is logged at the end of ToggleFeatureAsync.
        _logger.LogOperationEnded($"{item.FeatureType} changed");
    }

    private async Task ToggleFeatureAsync(ToolboxItem item)
    {
        _logger.LogOperationStarted($"{item.FeatureType} triggered ToggleFeatureAsync");

        // Only Mute and VolumeMergedSplit report usage, and only after their volume commands have
        // been awaited. StreamingEqualiser and TinnitusEqualiser share one handler, which picks
        // the equaliser type from the program, not from the tile.
        switch (item.FeatureType)
        {
            case FeatureType.Mute:
                await HandleMuteAsync(item);
                LogBasicToolUsage(item);
                break;
            case FeatureType.VolumeMergedSplit:
                await HandleMergeSplitAsync();
                LogBasicToolUsage(item);
                break;
            case FeatureType.StreamingEqualiser:
            case FeatureType.TinnitusEqualiser:
                await HandleOnStreamingEqualiserPressedAsync();
                break;
            case FeatureType.MicEqualiser:
                await HandleOnMicEqualiserPressedAsync();
                break;
            case FeatureType.Mic:
                await HandleOnMicPressedToggle();
                break;
            case FeatureType.SoundBooster:
                await HandleOnSoundBoosterToggle();
                break;
            case FeatureType.StreamingDevices:
                await HandleOnExternalDeviceToggle();
                break;
            case FeatureType.Auracast:
                // The Auracast tile runs its own action: the controls of the joined broadcast, or the join flow.
                await item.ExecuteAsync();
                break;
            default:
                // Entries without a case, such as SoundModulation, only flip their local selection
                // and send nothing to the instruments.
                item.IsSelected = !item.IsSelected;
                break;
        }

        _logger.LogOperationEnded($"Toolbox operation {item.FeatureType} completed");
    }

    private Task HandleMuteAsync(ToolboxItem item)
    {
        // The item's selection is not changed here. The tap asks for the opposite of the current
        // selection on both sides, so a selected tile sends (false, false) and an unselected one
        // sends (true, true). The volume pair is left at default, and the target is whichever
        // volume source is current.
        return _volumeDispatcher.SendValues(default, (!item.IsSelected, !item.IsSelected),
            _volumeSourceTracker.Current, muteOverride: true);
    }

    private async Task HandleMergeSplitAsync()
    {
        // Merging first clears the split flag and then aligns each source's two sides to one
        // value. Main and tinnitus are always aligned; streaming is aligned only when device
        // streaming is active on every side.
        if (_volumeSplitTracker.IsSplit)
        {
            await _volumeSplitSetter.SetValue(false, true);
            await SetVolumeData(_volumeTracker.CurrentMain.Left, _volumeTracker.CurrentMain.Right, VolumeSource.Main);
            await SetVolumeData(_volumeTracker.CurrentTinnitus.Left, _volumeTracker.CurrentTinnitus.Right,
                VolumeSource.Tinnitus);
            if (_streamingStateTracker.Current.IsDeviceStreamingActiveOnAllSides())
            {
                await SetVolumeData(_volumeTracker.CurrentStreaming.Left, _volumeTracker.CurrentStreaming.Right,
                    VolumeSource.Streaming);
            }
        }
        else
        {
            // Going from merged to split sends only the split flag, no volume values.
            await _volumeSplitSetter.SetValue(true, true);
        }
    }

    private async Task SetVolumeData(VolumeData? left, VolumeData? right, VolumeSource source)
    {
        // Both sides get the same value, computed by VolumeCalculator.CalculateMin from the two
        // sides' values; a missing side is passed as null.
        var value = VolumeCalculator.CalculateMin(left?.Value, right?.Value);
        var mostRestrictive = VolumeCalculator.MergedMute(left?.IsMuted, right?.IsMuted);

        // Mute is sent only when the merged result is true. For false or null, the default mute
        // pair is sent instead of the merged value.
        if (mostRestrictive is true)
        {
            await _volumeDispatcher.SendValues((value, value), (mostRestrictive, mostRestrictive), source, muteOverride: true);
        }
        else
        {
            await _volumeDispatcher.SendValues((value, value), default, source, muteOverride: true);
        }
    }

    private async Task HandleOnStreamingEqualiserPressedAsync()
    {
        // When both sides report, the left side's streaming state and program are used. With no
        // program on either side nothing happens; a missing streaming state falls back to its
        // default through GetValueOrDefault.
        var currentState = _streamingStateTracker.Current.Left ?? _streamingStateTracker.Current.Right;
        var program = _programTracker.CurrentProgram.Left ?? _programTracker.CurrentProgram.Right;
        if (program is not null)
        {
            // A tinnitus program opens the Masker equaliser even when the StreamingEqualiser tile
            // was tapped; any other program opens the Streaming one.
            var type = program.IsTinnitus ? Equalizer.EqualizerType.Masker : Equalizer.EqualizerType.Streaming;
            var input = new Equalizer.Streaming.StreamingEqualizerViewModelInput(currentState.GetValueOrDefault(), program.ProgramCategory, type);
            await _remoteControlEntryFlow.StartStreamingEqualiserFlowAsync(input);
        }
    }

    private Task HandleOnMicEqualiserPressedAsync()
    {
        return _remoteControlEntryFlow.StartMicEqualiserFlowAsync();
    }

    private Task HandleOnMicPressedToggle()
    {
        return _remoteControlEntryFlow.StartRemoteMicFlowAsync();
    }

    private Task HandleOnSoundBoosterToggle()
    {
        return _soundBoosterToolboxHandler.StartAsync();
    }

    private Task HandleOnExternalDeviceToggle()
    {
        return _remoteControlEntryFlow.StartStreamingDevicesFlowAsync();
    }

    private void LogBasicToolUsage(ToolboxItem item)
    {
        // The fourth argument is the inverted selection, the state the tap asked for. The last
        // argument is true when volume is merged, not split.
        _godzillaLogger.LogBasicSoundToolUsage(
            _programTracker.CurrentProgram.IdFromAnyHi(),
            _volumeSourceTracker.Current,
            item.FeatureType,
            !item.IsSelected,
            !_volumeSplitTracker.IsSplit);
    }
}
