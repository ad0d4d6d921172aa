/*
 * Immutable snapshot of one mute change. RemoteControlAnalyticsLogger unpacks it into the event
 * logger's arguments, converting VolumeSource to the log type and sending a null ProgramId as 0.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using VolumeSource = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Events.MutedStateChanged;

public sealed class MuteLogDto(
    int? programId,
    MuteTriggerSource triggerSource,
    VolumeSource volumeSource,
    bool isSplitted,
    bool isBinaural,
    bool isMuted)
{
    public int? ProgramId { get; } = programId;
    public MuteTriggerSource TriggerSource { get; } = triggerSource;
    public VolumeSource VolumeSource { get; } = volumeSource;
    public bool IsSplitted { get; } = isSplitted;
    public bool IsBinaural { get; } = isBinaural;
    public bool IsMuted { get; } = isMuted;
}
