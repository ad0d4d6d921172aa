/*
 * Builds a VolumeChangedDto from one hardware volume event plus the current state of several
 * trackers, then passes it to the analytics logger. The event supplies only the level and side.
 * The program, slider merge state, trigger source, volume type and streaming flag are read from
 * trackers at call time. The trigger keeper's Current is read while the DTO is built, before
 * LogVolumeChangedEvent runs, and RemoteControlAnalyticsLogger resets a keeper of that type inside
 * that call.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using HalVolumeSource = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource;
using LogTriggerSource = Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.TriggerSource;
using VolumeEvent = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeEvent;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Helpers;

public class VolumeChangedLogpointProxy(
    IRemoteControlAnalyticsLogger analyticsLogger,
    IStreamingStateTracker streamingStateTracker,
    IProgramTracker programTracker,
    ISessionStateTracker sessionStateTracker,
    IVolumeSplitTracker volumeSplitTracker,
    IVolumeSourceTracker volumeSourceTracker,
    TriggerSource.ITriggerSourceKeeper<LogTriggerSource> triggerSourceKeeper)
    : IVolumeChangedLogpointProxy
{
    public void LogVolumeChanged(VolumeEvent volumeEvent)
    {
        // ProgramId stays null when there is no tracker or no current program; the logger later
        // sends it as 0.
        var volumeChangedDto = new VolumeChangedDto
        {
            ProgramId = programTracker?.CurrentProgram?.IdFromAnyHi(),
            IsMerged = DetermineVolumeSliderState(),
            TriggerSource = triggerSourceKeeper.Current,
            VolumeLevel = volumeEvent.Value,
            VolumeType = ResolveCurrentVolumeType(),
            IsStreamingActive = streamingStateTracker.Current.IsAnyStreamingActiveOnAnySide(),
            Side = volumeEvent.Side
        };

        analyticsLogger.LogVolumeChangedEvent(volumeChangedDto);
    }

    /// <summary>
    /// Returns "OneHi" unless both instruments are active. Otherwise it returns "False" when the
    /// volume is split and "True" when merged, so two active instruments with a split slider give
    /// "False".
    /// </summary>
    private string DetermineVolumeSliderState()
    {
        if (!sessionStateTracker.CurrentState.BothInstrumentsActivated())
        {
            return "OneHi";
        }

        return volumeSplitTracker.IsSplit ? bool.FalseString : bool.TrueString;
    }

    private VolumeType? ResolveCurrentVolumeType()
    {
        // Any source not listed, including future ones, is reported as Undefined.
        return volumeSourceTracker.Current switch
        {
            HalVolumeSource.Streaming => VolumeType.Streaming,
            HalVolumeSource.Tinnitus => VolumeType.TinnitusMasker,
            HalVolumeSource.Main => VolumeType.Surroundings,
            _ => VolumeType.Undefined
        };
    }
}
