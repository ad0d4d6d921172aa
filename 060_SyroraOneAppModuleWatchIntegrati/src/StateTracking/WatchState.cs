/*
 * Holds one immutable, JSON-serialisable snapshot of watch state: a timestamp, optional per-side
 * device info, program state and volume state. Two factory methods build fixed defaults, one for
 * disconnected paired devices and one for no pairing. Equality and hashing cover every property,
 * including the timestamp.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Syrora.OneApp.Module.WatchIntegration.Core.HI;
using Syrora.OneApp.Module.WatchIntegration.Core.Program;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;
using Syrora.OneApp.Module.WatchIntegration.Core.Volume;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking;

public sealed class WatchState
{
    public WatchState(DateTime timestamp,
        WatchDeviceInfo? leftDeviceInfo,
        WatchDeviceInfo? rightDeviceInfo,
        WatchProgramsState? program,
        WatchVolumeState? volume)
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
    public WatchDeviceInfo? LeftDeviceInfo { get; }

    [JsonPropertyName("rightDeviceInfo")]
    public WatchDeviceInfo? RightDeviceInfo { get; }

    [JsonPropertyName("program")]
    public WatchProgramsState? Program { get; }

    [JsonPropertyName("volume")]
    public WatchVolumeState? Volume { get; }

    /// <summary>
    /// Paired sides get Disconnected with battery -1, and unpaired sides get null. Program state is
    /// a placeholder with an empty list, id "0" and only the first option flag set. Volume has no
    /// sources and both merge flags false.
    /// </summary>
    public static WatchState GetDefaultDisconnectedState(bool leftPaired, bool rightPaired)
    {
        WatchDeviceInfo? leftDeviceInfo = leftPaired ? new WatchDeviceInfo(WatchConnectionState.Disconnected, -1) : null;
        WatchDeviceInfo? rightDeviceInfo = rightPaired ? new WatchDeviceInfo(WatchConnectionState.Disconnected, -1) : null;
        WatchProgramsState programState = new WatchProgramsState(new List<WatchProgramInfo>(), new WatchProgramInfo("0", string.Empty, WatchProgramType.General), new WatchProgramOptions(true, false, false, false));
        WatchVolumeState volumeState = new WatchVolumeState(null, null, new WatchVolumeMergeStatus(false, false));

        return new WatchState(DateTime.Now,
            leftDeviceInfo,
            rightDeviceInfo,
            programState,
            volumeState);
    }

    /// <summary>
    /// Every part is null, unlike the disconnected default, which still carries program and volume
    /// placeholders.
    /// </summary>
    public static WatchState GetDefaultUnpairedState()
    {
        return new WatchState(DateTime.Now,
            null, // Left device info, null
            null, // Right device info, null
            null, // Program, null
            null // Volume state, null
        );
    }

    /// <summary>
    /// Hashes the same five properties that Equals compares.
    /// </summary>
    public override int GetHashCode() =>
        HashCode.Combine(Timestamp, LeftDeviceInfo, RightDeviceInfo, Program, Volume);

    /// <summary>
    /// Timestamp is part of equality, so snapshots of identical data taken at different times are
    /// unequal. Each nullable property counts as equal only when both are null or its Equals
    /// returns true.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is WatchState other &&
               Timestamp.Equals(other.Timestamp) &&
               (Program?.Equals(other.Program) ?? other.Program is null) &&
               (Volume?.Equals(other.Volume) ?? other.Volume is null) &&
               (LeftDeviceInfo?.Equals(other.LeftDeviceInfo) ?? other.LeftDeviceInfo is null) &&
               (RightDeviceInfo?.Equals(other.RightDeviceInfo) ?? other.RightDeviceInfo is null);
    }
}
