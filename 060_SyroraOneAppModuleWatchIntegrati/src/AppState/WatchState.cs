/*
 * Holds one snapshot of watch-facing state: per-side device info, the program section and the
 * volume section, stamped with a creation time and serialized under camelCase JSON names. The
 * properties are get-only, set once by the constructor. Factory methods build fixed placeholder
 * snapshots for the disconnected and unpaired cases. Equality compares all five members, including
 * the timestamp.
 */
using System.Text.Json.Serialization;
using HearingWatchDeviceInfo = Syrora.OneApp.Module.WatchIntegration.Core.HI.WatchDeviceInfo;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using System;
using System.Collections.Generic;
using System.Reactive;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;
using ProgramWatchProgramInfo = Syrora.OneApp.Module.WatchIntegration.Core.Program.WatchProgramInfo;
using ProgramWatchProgramOptions = Syrora.OneApp.Module.WatchIntegration.Core.Program.WatchProgramOptions;
using ProgramWatchProgramsState = Syrora.OneApp.Module.WatchIntegration.Core.Program.WatchProgramsState;
using ProgramWatchProgramType = Syrora.OneApp.Module.WatchIntegration.Core.Program.WatchProgramType;
using VolumeWatchVolumeSourceDto = Syrora.OneApp.Module.WatchIntegration.Core.Volume.WatchVolumeSourceDto;
using VolumeWatchVolumeState = Syrora.OneApp.Module.WatchIntegration.Core.Volume.WatchVolumeState;
using HiWatchVolumeMergeStatus = Syrora.OneApp.Module.WatchIntegration.Core.HI.WatchVolumeMergeStatus;

namespace Syrora.OneApp.Module.WatchIntegration.Core.AppState
{
    public class WatchState
    {
        public WatchState(DateTime timestamp, 
            HearingWatchDeviceInfo? leftDeviceInfo, 
            HearingWatchDeviceInfo? rightDeviceInfo,
            ProgramWatchProgramsState? program, 
            VolumeWatchVolumeState? volume)
        {
            Timestamp = timestamp;
            LeftDeviceInfo = leftDeviceInfo;
            RightDeviceInfo = rightDeviceInfo;
            Program = program;
            Volume = volume;
        }

        [JsonPropertyName("timestamp")]
        public DateTime Timestamp { get; }

        [JsonPropertyName("leftDeviceInfo")]
        public HearingWatchDeviceInfo? LeftDeviceInfo { get; }

        [JsonPropertyName("rightDeviceInfo")]
        public HearingWatchDeviceInfo? RightDeviceInfo { get; }

        [JsonPropertyName("program")]
        public ProgramWatchProgramsState? Program { get; }

        [JsonPropertyName("volume")]
        public VolumeWatchVolumeState? Volume { get; }

        /// <summary>
        /// A paired side gets Disconnected with battery -1, and an unpaired side gets null. So
        /// GetDefaultDisconnectedState(true, false) yields left info and a null right.
        /// </summary>
        public static WatchState GetDefaultDisconnectedState(bool leftPaired, bool rightPaired)
        {
            var leftDeviceInfo = leftPaired 
                ? new HearingWatchDeviceInfo(WatchConnectionState.Disconnected, -1) 
                : null;
            var rightDeviceInfo = rightPaired
                ? new HearingWatchDeviceInfo(WatchConnectionState.Disconnected, -1)
                : null;
            // Placeholder program: an empty list, active id "0" with an empty name and the General
            // type, and options (true, false, false, false).
            var program = new ProgramWatchProgramsState(
                new List<ProgramWatchProgramInfo>(),
                new ProgramWatchProgramInfo("0", string.Empty, ProgramWatchProgramType.General),
                new ProgramWatchProgramOptions(true, false, false, false));
            // No per-side volume devices; the merge status is (false, false).
            var volume = new VolumeWatchVolumeState(
                null,
                null,
                new HiWatchVolumeMergeStatus(false, false));
            return new WatchState(DateTime.Now, leftDeviceInfo, rightDeviceInfo, program, volume);
        }

        /// <summary>
        /// Every section is null and only the timestamp is set.
        /// </summary>
        public static WatchState GetDefaultUnpairedState()
        {
            return new WatchState(DateTime.Now, null, null, null, null);
        }

        /// <summary>
        /// Uses the same five members as Equals, so states that compare equal hash alike as long as
        /// the member types keep that rule too.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Timestamp, LeftDeviceInfo, RightDeviceInfo, Program, Volume);
        }

        public override bool Equals(object? obj)
        {
            if (obj is WatchState watchState)
            {
                // A null member on this side matches only a null on the other side. Because the
                // timestamp is compared, two snapshots with identical content built at different
                // times are unequal.
                return Timestamp.Equals(watchState.Timestamp) &&
                       (Program?.Equals(watchState.Program) ?? watchState.Program == null) &&
                       (Volume?.Equals(watchState.Volume) ?? watchState.Volume == null) &&
                       (LeftDeviceInfo?.Equals(watchState.LeftDeviceInfo) ?? watchState.LeftDeviceInfo == null) &&
                       (RightDeviceInfo?.Equals(watchState.RightDeviceInfo) ?? watchState.RightDeviceInfo == null);
            }

            return false;
        }
    }
}
