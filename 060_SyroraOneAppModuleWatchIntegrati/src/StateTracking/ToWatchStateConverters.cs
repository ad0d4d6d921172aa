/*
 * Builds one WatchState snapshot from a tuple of tracked watch values. ToWatchState hands the
 * tuple's parts to private helpers that build per-side device info, the program state and the
 * volume state, then stamps the result with DateTime.Now. The only shared state is the static
 * localizer set by Initialize. Until Initialize runs, the explanation texts for streaming
 * interruptions come out null, because every lookup goes through a null-conditional call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core.HI;
using Syrora.OneApp.Module.WatchIntegration.Core.Program;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;
using Syrora.OneApp.Module.WatchIntegration.Core.Volume;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking;

public static class ToWatchStateConverters
{
    /// <summary>
    /// Static and process-wide, so one Initialize call affects every later conversion. It stays
    /// null until Initialize runs.
    /// </summary>
    private static ILocalizer? _localizer;

    /// <summary>
    /// Replaces the localizer for all subsequent conversions. Nothing else here assigns it.
    /// </summary>
    public static void Initialize(ILocalizer localizer)
    {
        _localizer = localizer;
    }

    public static WatchState ToWatchState(
        this (
            (WatchBatteryLevel? BatteryLevel,
            WatchProgram? Program,
            WatchSessionStatus? SessionStatus,
            WatchSoundBooster? SoundBooster,
            WatchVolumeSplit? VolumeSplit,
            WatchRemoteMic? RemoteMic) primaryWatchState,
            MainWatchVolume? MainWatchVolume,
            TinnitusWatchVolume? TinnitusWatchVolume,
            StreamingWatchVolume? StreamingWatchVolume,
            DateTime? LastVolumeLevelChangedTime,
            WatchInterruption? WatchInterruption,
            WatchInstrumentsState? WatchInstruments) data
    )
    {
        // A side gets null info when the session status or that side's connection state is
        // missing. The battery level is passed through on its own and may be null even when the
        // side is connected.
        var leftDeviceInfo = GetWatchDeviceInfo(data.primaryWatchState.SessionStatus?.LeftConnectionState, data.primaryWatchState.BatteryLevel?.LeftBatteryLevel);
        var rightDeviceInfo = GetWatchDeviceInfo(data.primaryWatchState.SessionStatus?.RightConnectionState, data.primaryWatchState.BatteryLevel?.RightBatteryLevel);
        var programState = GetWatchProgramsState(data.primaryWatchState.Program, data.primaryWatchState.SoundBooster, data.primaryWatchState.RemoteMic, data.primaryWatchState.SessionStatus);
        var volumeState = GetWatchVolumeState(data.primaryWatchState.VolumeSplit, data.MainWatchVolume, data.TinnitusWatchVolume, data.StreamingWatchVolume, data.WatchInterruption);

        // DateTime.Now is taken at conversion time, so converting the same data twice yields
        // states that differ under WatchState.Equals, because Timestamp is compared there.
        return new WatchState(DateTime.Now,
            leftDeviceInfo,
            rightDeviceInfo,
            programState,
            volumeState);
    }

    /// <summary>
    /// Only the connection state decides whether info exists. With a connection state but no
    /// battery value, the result carries a null battery level.
    /// </summary>
    private static WatchDeviceInfo? GetWatchDeviceInfo(WatchConnectionState? watchConnectionState, int? batteryLevel)
    {
        if (watchConnectionState is not { } connectionState)
        {
            return null;
        }

        return new WatchDeviceInfo(connectionState, batteryLevel);
    }

    private static WatchProgramsState GetWatchProgramsState(WatchProgram? program,
        WatchSoundBooster? soundBooster,
        WatchRemoteMic? remoteMic,
        WatchSessionStatus? sessionStatus)
    {
        // These defaults survive when sessionStatus is null, giving a null selected program and
        // remote mic reported as unsupported.
        var remoteMicSupported = false;
        WatchProgramInfo? selectedProgram = null;

        if (sessionStatus != null)
        {
            // Left takes precedence. The right program is used only when left is not connected, so
            // with both sides connected the left program and its remote mic support win.
            if (sessionStatus.LeftConnectionState == WatchConnectionState.Connected)
            {
                selectedProgram = new WatchProgramInfo(program?.LeftProgram?.Id.ToString(), program?.LeftProgram?.Name, GetWatchProgramType(program?.LeftProgram));
                remoteMicSupported = program?.LeftProgram?.SupportsRemoteMic ?? false;
            }
            else if (sessionStatus.RightConnectionState == WatchConnectionState.Connected)
            {
                selectedProgram = new WatchProgramInfo(program?.RightProgram?.Id.ToString(), program?.RightProgram?.Name, GetWatchProgramType(program?.RightProgram));
                remoteMicSupported = program?.RightProgram?.SupportsRemoteMic ?? false;
            }
            else
            {
                // Neither side connected: the result is a placeholder with empty id and name and
                // the General type, not null.
                selectedProgram = new WatchProgramInfo("", "", WatchProgramType.General);
            }
        }

        // Arguments are, in order: booster availability, remote mic support of the chosen side's
        // program, booster enabled, and remote mic enabled. Each falls back to false when its
        // source is null.
        WatchProgramOptions options = new WatchProgramOptions(
            soundBooster?.IsAvailable ?? false,
            remoteMicSupported,
            soundBooster?.IsEnabled ?? false,
            remoteMic?.RemoteMicEnabled ?? false);

        // AvailablePrograms may hold null entries from the tracker mapping; ToWatchProgramList
        // skips them.
        return new WatchProgramsState(program?.AvailablePrograms.ToWatchProgramList(), selectedProgram, options);
    }

    private static WatchVolumeState GetWatchVolumeState(WatchVolumeSplit? volumeSplit,
        MainWatchVolume? mainVolume,
        TinnitusWatchVolume? tinnitusVolume,
        StreamingWatchVolume? streamingVolume,
        WatchInterruption? watchInterruption)
    {
        // The first flag is always true here. The merge state itself is null when no split data
        // was tracked.
        WatchVolumeMergeStatus volumeMergeStatus = new(true, volumeSplit?.IsMerged);

        // Main volume is built the same way whatever the interruption, so an interruption never
        // hides the main volume.
        WatchVolumeSourceDto? leftMainVolume = GetWatchVolumeSource(mainVolume, Side.Left);
        WatchVolumeSourceDto? rightMainVolume = GetWatchVolumeSource(mainVolume, Side.Right);

        WatchVolumeSourceDto? leftTinnitusVolume = null;
        WatchVolumeSourceDto? rightTinnitusVolume = null;
        WatchVolumeSourceDto? leftStreamingVolume = null;
        WatchVolumeSourceDto? rightStreamingVolume = null;

        // A null interruption has a null Type and falls into the default branch, producing sources
        // with no interruption attached.
        switch (watchInterruption?.Type)
        {
            // Tinnitus interruption: the interruption is attached to both tinnitus and streaming
            // sources but without an explanation text.
            case WatchInterruptionType.Tinnitus:
                leftTinnitusVolume = GetWatchVolumeSource(tinnitusVolume, Side.Left, watchInterruption);
                rightTinnitusVolume = GetWatchVolumeSource(tinnitusVolume, Side.Right, watchInterruption);
                leftStreamingVolume = GetWatchVolumeSource(streamingVolume, Side.Left, watchInterruption);
                rightStreamingVolume = GetWatchVolumeSource(streamingVolume, Side.Right, watchInterruption);
                break;
            // Streaming interruption: tinnitus sources get the tinnitus explanation and streaming
            // sources get the streaming one. Both are null if Initialize was never called.
            case WatchInterruptionType.Streaming:
                leftTinnitusVolume = GetWatchVolumeSource(tinnitusVolume, Side.Left, watchInterruption, _localizer?.GetString("WatchIntegration_VolumeControlTinnitusInterruptionExplanation"));
                rightTinnitusVolume = GetWatchVolumeSource(tinnitusVolume, Side.Right, watchInterruption, _localizer?.GetString("WatchIntegration_VolumeControlTinnitusInterruptionExplanation"));
                leftStreamingVolume = GetWatchVolumeSource(streamingVolume, Side.Left, watchInterruption, _localizer?.GetString("WatchIntegration_VolumeControlStreamingInterruptionExplanation"));
                rightStreamingVolume = GetWatchVolumeSource(streamingVolume, Side.Right, watchInterruption, _localizer?.GetString("WatchIntegration_VolumeControlStreamingInterruptionExplanation"));
                break;
            default:
                leftTinnitusVolume = GetWatchVolumeSource(tinnitusVolume, Side.Left);
                rightTinnitusVolume = GetWatchVolumeSource(tinnitusVolume, Side.Right);
                leftStreamingVolume = GetWatchVolumeSource(streamingVolume, Side.Left);
                rightStreamingVolume = GetWatchVolumeSource(streamingVolume, Side.Right);
                break;
        }

        // A side's sources exist only when its main volume does. For example, if main volume lacks
        // complete right data, rightVolumeSources is null even when right streaming volume is
        // present.
        WatchVolumeSources? leftVolumeSources = leftMainVolume == null ? null : new WatchVolumeSources(leftMainVolume, leftTinnitusVolume, leftStreamingVolume);
        WatchVolumeSources? rightVolumeSources = rightMainVolume == null ? null : new WatchVolumeSources(rightMainVolume, rightTinnitusVolume, rightStreamingVolume);

        return new WatchVolumeState(leftVolumeSources, rightVolumeSources, volumeMergeStatus);
    }

    /// <summary>
    /// Returns null when the volume is missing or the requested side's data is incomplete. The
    /// interruption and description are only attached to a side that has data.
    /// </summary>
    private static WatchVolumeSourceDto? GetWatchVolumeSource(WatchVolume? volume, Side side, WatchInterruption? watchInterruption = null, string? description = null)
    {
        if (volume == null)
        {
            return null;
        }

        // The Value reads throw if any of the four values is null. They rely on
        // HasCompleteLeftHiData or HasCompleteRightHiData being true only when min, max, volume
        // and mute are all set.
        WatchVolumeDto? sideVolume = (side switch
        {
            Side.Left when volume.HasCompleteLeftHiData => new WatchVolumeDto(volume.LeftMinVolume!.Value, volume.LeftMaxVolume!.Value, volume.LeftVolume!.Value, volume.LeftMute!.Value),
            Side.Right when volume.HasCompleteRightHiData => new WatchVolumeDto(volume.RightMinVolume!.Value, volume.RightMaxVolume!.Value, volume.RightVolume!.Value, volume.RightMute!.Value),
            _ => null
        });

        if (sideVolume == null)
        {
            return null;
        }

        // The description is dropped when there is no interruption, so passing text without an
        // interruption has no effect.
        WatchInterruptionDto? watchInterruptionDto = watchInterruption == null
                ? null
                : new WatchInterruptionDto(
                        watchInterruption.Type,
                        description
                    );

        return new WatchVolumeSourceDto(sideVolume, watchInterruptionDto);
    }

    /// <summary>
    /// OfType drops null entries because null matches no type. Select is deferred, so the mapping
    /// runs each time the result is enumerated.
    /// </summary>
    private static IEnumerable<WatchProgramInfo> ToWatchProgramList(this IEnumerable<WatchHearingAidProgram> programs)
    {
        return programs.OfType<WatchHearingAidProgram>().Select(program => new WatchProgramInfo(program.Id.ToString(), program.Name, GetWatchProgramType(program)));
    }

    /// <summary>
    /// Null input gives a null type. Otherwise the type starts as General and is then overridden by
    /// the checks below.
    /// </summary>
    private static WatchProgramType? GetWatchProgramType(WatchHearingAidProgram? program)
    {
        if (program == null) return null;

        var type = WatchProgramType.General;

        if (program.IsTinnitus)
        {
            type = WatchProgramType.Tinnitus;
        }

        // This check runs after the tinnitus check, so streaming wins. A tinnitus program in the
        // TelevisionStreamer category is reported as Streaming.
        if (program.ProgramCategory is Lib.Hal.RemoteControl.Contracts.Program.ProgramCategory.GenericStreamer or Lib.Hal.RemoteControl.Contracts.Program.ProgramCategory.TelevisionStreamer)
        {
            type = WatchProgramType.Streaming;
        }

        return type;
    }
}
