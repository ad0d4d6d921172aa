/*
 * Maps raw watch-integration readings, gathered into one nested tuple, into a single WatchState
 * snapshot. ToWatchState splits the tuple three ways. The session status and battery levels give
 * per-side device info. The program, sound booster, remote mic and session status give the program
 * section. The volume split, the three volume kinds and the interruption give the volume section.
 * Missing inputs mostly become null sections rather than errors. Interruption explanation text
 * comes from the static localizer, so Initialize must run before any conversion that should carry
 * that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Battery;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.RemoteMic;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using HiWatchDeviceInfo = Syrora.OneApp.Module.WatchIntegration.Core.HI.WatchDeviceInfo;
using HiWatchInstrumentsState = Syrora.OneApp.Module.WatchIntegration.Core.HI.WatchInstrumentsState;
using ProgramWatchProgramInfo = Syrora.OneApp.Module.WatchIntegration.Core.Program.WatchProgramInfo;
using ProgramWatchProgramOptions = Syrora.OneApp.Module.WatchIntegration.Core.Program.WatchProgramOptions;
using ProgramWatchProgramsState = Syrora.OneApp.Module.WatchIntegration.Core.Program.WatchProgramsState;
using ProgramWatchProgramType = Syrora.OneApp.Module.WatchIntegration.Core.Program.WatchProgramType;
using VolumeWatchVolumeDto = Syrora.OneApp.Module.WatchIntegration.Core.Volume.WatchVolumeDto;
using VolumeWatchVolumeSourceDto = Syrora.OneApp.Module.WatchIntegration.Core.Volume.WatchVolumeSourceDto;
using VolumeWatchVolumeSources = Syrora.OneApp.Module.WatchIntegration.Core.Volume.WatchVolumeSources;
using VolumeWatchVolumeState = Syrora.OneApp.Module.WatchIntegration.Core.Volume.WatchVolumeState;
using HiWatchInterruptionDto = Syrora.OneApp.Module.WatchIntegration.Core.HI.WatchInterruptionDto;
using HiWatchVolumeMergeStatus = Syrora.OneApp.Module.WatchIntegration.Core.HI.WatchVolumeMergeStatus;
using InternalSide = Syrora.OneApp.Lib.InternalFramework.Side;

namespace Syrora.OneApp.Module.WatchIntegration.Core.AppState
{
    public static class ToWatchStateConverters
    {
        /// <summary>
        /// Shared by every conversion in the process and null until Initialize runs; each use goes
        /// through ?., so a missing localizer yields null descriptions instead of throwing.
        /// </summary>
        private static ILocalizer _localizer;
        
        /// <summary>
        /// Stores the localizer for all later conversions; calling it again replaces the earlier
        /// one.
        /// </summary>
        public static void Initialize(ILocalizer localizer)
        {
            _localizer = localizer;
        }

        /// <summary>
        /// Extension on the whole tuple. Item1 is the inner tuple (battery, program, session
        /// status, sound booster, volume split, remote mic), and Item2 to Item4 are the main,
        /// tinnitus and streaming volumes. The snapshot is stamped with local DateTime.Now, so
        /// converting identical data twice gives snapshots that WatchState.Equals treats as
        /// different.
        /// </summary>
        public static WatchState ToWatchState(
            this
            (
                (
                    WatchBatteryLevel? WatchBatteryLevel,
                    WatchProgram? WatchProgram,
                    WatchSessionStatus? WatchSessionStatus,
                    WatchSoundBooster? WatchSoundBooster,
                    WatchVolumeSplit? WatchVolumeSplit,
                    WatchRemoteMic? WatchRemoteMic
                ),
                MainWatchVolume? MainWatchVolume,
                TinnitusWatchVolume? TinnitusWatchVolume,
                StreamingWatchVolume? StreamingWatchVolume,
                DateTime? BatteryMinimum,
                WatchInterruption? WatchInterruption,
                HiWatchInstrumentsState? WatchInstrumentsState) data)
        {
            // Each side needs its connection state from the session status, so a missing session
            // status makes both sides null even when battery levels are present.
            HiWatchDeviceInfo leftHiWatchDeviceInfo =
                GetWatchDeviceInfo(data.Item1.Item3?.LeftConnectionState, data.Item1.Item1?.LeftBatteryLevel);
            HiWatchDeviceInfo rightHiWatchDeviceInfo =
                GetWatchDeviceInfo(data.Item1.Item3?.RightConnectionState, data.Item1.Item1?.RightBatteryLevel);
            // Item1.Item3 is the session status, which decides which side's program is reported as
            // active.
            ProgramWatchProgramsState programWatchProgramsState = GetWatchProgramsState(
                data.Item1.Item2,
                data.Item1.Item4,
                data.Item1.Item6,
                data.Item1.Item3);

            // Item1.Item5 is the volume split and data.Item6 is the interruption.
            VolumeWatchVolumeState volumeWatchVolumeState = GetWatchVolumeState(data.Item1.Item5, data.Item2, data.Item3, data.Item4, data.Item6);

            return new WatchState(DateTime.Now, leftHiWatchDeviceInfo, rightHiWatchDeviceInfo, programWatchProgramsState, volumeWatchVolumeState);
        }

        #region DeviceInfo

        /// <summary>
        /// Returns null only when the connection state is unknown; the battery level passes through
        /// unchanged and may itself be null.
        /// </summary>
        private static HiWatchDeviceInfo? GetWatchDeviceInfo(
            WatchConnectionState? watchConnectionState, 
            int? batteryLevel)
        {
            if (watchConnectionState == null)
            {
                return null;
            }

            return new HiWatchDeviceInfo(watchConnectionState, batteryLevel);
        }

        #endregion

        #region Program

        /// <summary>
        /// The active program comes from one side only, with left preferred, so when both sides are
        /// connected the right program is ignored.
        /// </summary>
        private static ProgramWatchProgramsState GetWatchProgramsState(
            WatchProgram? program,
            WatchSoundBooster? soundBooster,
            WatchRemoteMic? remoteMic,
            WatchSessionStatus? sessionStatus)
        {
             // Follows the chosen side's program and stays false when no side is connected or
             // there is no session status.
             bool supportsRemoteMic = false;
             ProgramWatchProgramInfo? activeProgram = null;
             // Without a session status the active program stays null, unlike the
             // no-side-connected case below, which gets a placeholder.
             if (sessionStatus != null)
             {
                 // Example: left Disconnected and right Connected gives the right program. A
                 // connected side whose program reading is missing still yields an entry, with
                 // null id, name and type.
                 if (sessionStatus.LeftConnectionState == WatchConnectionState.Connected)
                 {
                     activeProgram = new ProgramWatchProgramInfo(
                         program?.LeftProgram?.Id.ToString(),
                         program?.LeftProgram?.Name,
                         GetWatchProgramType(program?.LeftProgram));
                     supportsRemoteMic = program?.LeftProgram?.SupportsRemoteMic ?? false;
                 }
                 else if (sessionStatus.RightConnectionState == WatchConnectionState.Connected)
                 {
                     activeProgram = new ProgramWatchProgramInfo(
                         program?.RightProgram?.Id.ToString(),
                         program?.RightProgram?.Name,
                         GetWatchProgramType(program?.RightProgram));
                     supportsRemoteMic = program?.RightProgram?.SupportsRemoteMic ?? false;
                 }
                 else
                 {
                     // No side connected: a placeholder with empty id and name and the General
                     // type, so an active program always exists once a session status does.
                     activeProgram = new ProgramWatchProgramInfo(
                         "",
                         "",
                         ProgramWatchProgramType.General);
                 }
             }

             // Missing sound booster or remote mic readings count as unavailable and disabled.
             var programWatchProgramOptions = new ProgramWatchProgramOptions
                 (
                     soundBooster?.IsAvailable ?? false,
                     supportsRemoteMic,
                     soundBooster?.IsEnabled ?? false,
                     remoteMic?.RemoteMicEnabled ?? false
                 );

             // The list is null when the program reading or its list is missing; Select is
             // deferred, so the projection reruns on each enumeration.
             return new ProgramWatchProgramsState
                 (
                     program?.AvailablePrograms?.ToWatchProgramList(),
                     activeProgram,
                     programWatchProgramOptions
                 );
        }

        #endregion

        #region Volume
        
        /// <summary>
        /// A side's volume device exists only when the main volume has complete data for that side;
        /// the tinnitus and streaming sources inside it may be null.
        /// </summary>
        private static VolumeWatchVolumeState GetWatchVolumeState(WatchVolumeSplit? volumeSplit,
            MainWatchVolume mainVolume,
            TinnitusWatchVolume? tinnitusVolume,
            StreamingWatchVolume? streamingVolume,
            WatchInterruption? watchInterruption)
        {
            // The merge flag is null when there is no volume split reading.
            var mergeStatusState = new HiWatchVolumeMergeStatus(
                true,
                volumeSplit?.IsMerged);

            VolumeWatchVolumeSourceDto? mainLeftVolumeSource = GetWatchVolumeSource(mainVolume, InternalSide.Left);
            VolumeWatchVolumeSourceDto? mainRightVolumeSource = GetWatchVolumeSource(mainVolume, InternalSide.Right);

            VolumeWatchVolumeSourceDto? tinnitusLeftVolumeSource, tinnitusRightVolumeSource;
            VolumeWatchVolumeSourceDto? streamingLeftVolumeSource, streamingRightVolumeSource;
            // Only a tinnitus interruption attaches localized explanations, with different text
            // for the tinnitus and streaming sources. A streaming interruption is attached without
            // text. Any other type, or none, attaches no interruption at all.
            switch (watchInterruption?.Type)
            {
                case WatchInterruptionType.Tinnitus:
                    tinnitusLeftVolumeSource = GetWatchVolumeSource(tinnitusVolume, InternalSide.Left, watchInterruption, _localizer?.GetString("WatchIntegration_VolumeControlTinnitusInterruptionExplanation"));
                    tinnitusRightVolumeSource = GetWatchVolumeSource(tinnitusVolume, InternalSide.Right, watchInterruption, _localizer?.GetString("WatchIntegration_VolumeControlTinnitusInterruptionExplanation"));
                    streamingLeftVolumeSource = GetWatchVolumeSource(streamingVolume, InternalSide.Left, watchInterruption, _localizer?.GetString("WatchIntegration_VolumeControlStreamingInterruptionExplanation"));
                    streamingRightVolumeSource = GetWatchVolumeSource(streamingVolume, InternalSide.Right, watchInterruption, _localizer?.GetString("WatchIntegration_VolumeControlStreamingInterruptionExplanation"));
                    break;
                case WatchInterruptionType.Streaming:
                    tinnitusLeftVolumeSource = GetWatchVolumeSource(tinnitusVolume, InternalSide.Left, watchInterruption, null);
                    tinnitusRightVolumeSource = GetWatchVolumeSource(tinnitusVolume, InternalSide.Right, watchInterruption, null);
                    streamingLeftVolumeSource = GetWatchVolumeSource(streamingVolume, InternalSide.Left, watchInterruption, null);
                    streamingRightVolumeSource = GetWatchVolumeSource(streamingVolume, InternalSide.Right, watchInterruption, null);
                    break;
                case null:
                default:
                    tinnitusLeftVolumeSource = GetWatchVolumeSource(tinnitusVolume, InternalSide.Left);
                    tinnitusRightVolumeSource = GetWatchVolumeSource(tinnitusVolume, InternalSide.Right);
                    streamingLeftVolumeSource = GetWatchVolumeSource(streamingVolume, InternalSide.Left);
                    streamingRightVolumeSource = GetWatchVolumeSource(streamingVolume, InternalSide.Right);
                    break;
            }
            
            // Example: main volume complete on the left only gives a left device and a null right
            // device, even if right tinnitus data exists.
            VolumeWatchVolumeSources? leftWatchVolumeDevice = mainLeftVolumeSource == null
                ? null
                : new VolumeWatchVolumeSources(mainLeftVolumeSource, tinnitusLeftVolumeSource, streamingLeftVolumeSource);
            
            VolumeWatchVolumeSources? rightWatchVolumeDevice = mainRightVolumeSource == null
                ? null
                : new VolumeWatchVolumeSources(mainRightVolumeSource, tinnitusRightVolumeSource, streamingRightVolumeSource);
            
            return new VolumeWatchVolumeState(leftWatchVolumeDevice, rightWatchVolumeDevice, mergeStatusState);
        }

        /// <summary>
        /// Returns null for a missing volume, an incomplete side or any other side value, so a
        /// source never carries partial numbers.
        /// </summary>
        private static VolumeWatchVolumeSourceDto? GetWatchVolumeSource(
            WatchVolume? volume,
            InternalSide side,
            WatchInterruption? watchInterruption = null,
            string? description = null)
        {
            if (volume == null)
            {
                return null;
            }

            VolumeWatchVolumeDto volumeDto;
            switch (side)
            {
                case InternalSide.Left:
                    // The four values read below are reached only after this side's completeness
                    // check passes.
                    if (!volume.HasCompleteLeftHiData)
                    {
                        return null;
                    }
                    volumeDto = new VolumeWatchVolumeDto(volume.LeftMinVolume.Value, volume.LeftMaxVolume.Value, volume.LeftVolume.Value, volume.LeftMute.Value);
                    break;
                case InternalSide.Right:
                    if (!volume.HasCompleteRightHiData)
                    {
                        return null;
                    }
                    volumeDto = new VolumeWatchVolumeDto(volume.RightMinVolume.Value, volume.RightMaxVolume.Value, volume.RightVolume.Value, volume.RightMute.Value);
                    break;
                default:
                    return null;
            }

            // Attached only when an interruption is passed; its description can still be null, as
            // in the streaming case.
            var interruption = watchInterruption == null
                ? null
                : new HiWatchInterruptionDto(watchInterruption.Type, description);

            return new VolumeWatchVolumeSourceDto(volumeDto, interruption);
        }
        
        #endregion

        #region General

        /// <summary>
        /// Keeps the source order and turns each id into text with ToString.
        /// </summary>
        private static IEnumerable<ProgramWatchProgramInfo> ToWatchProgramList(
            this IEnumerable<WatchHearingAidProgram> programs)
        {
            return programs.Select(program => new ProgramWatchProgramInfo(program.Id.ToString(), program.Name, GetWatchProgramType(program)));
        }

        /// <summary>
        /// The category check runs last and overrides the tinnitus flag. Example: IsTinnitus true
        /// with category TinnitusSoundGenerator returns Streaming, while IsTinnitus true with
        /// another category returns Tinnitus.
        /// </summary>
        private static ProgramWatchProgramType? GetWatchProgramType(WatchHearingAidProgram? program)
        {
            if (program == null)
            {
                return null;
            }

            var programType = ProgramWatchProgramType.General;
            if (program.IsTinnitus)
            {
                programType = ProgramWatchProgramType.Tinnitus;
            }

            if (program.ProgramCategory == WatchProgramCategory.TinnitusSoundGenerator ||
                program.ProgramCategory == WatchProgramCategory.Streaming)
            {
                programType = ProgramWatchProgramType.Streaming;
            }

            return programType;
        }

        #endregion
    }
}
