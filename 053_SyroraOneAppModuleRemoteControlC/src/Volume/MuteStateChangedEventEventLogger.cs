/*
 * Builds one analytics record for each mute event. It takes the event's volume source, side and
 * muted flag and adds four values read from the trackers: the current program id, the stored mute
 * trigger source, whether volume is split, and whether the session is binaural. Nothing is cached,
 * so every record reflects tracker state at the moment SendLog runs.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Events.MutedStateChanged;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume
{
    public class MuteStateChangedEventEventLogger: IMuteStateChangedEventLogger
    {
        private readonly ISessionStateTracker _sessionStateTracker;
        /// <summary>
        /// Only read here; this class never sets or clears the keeper, so the logged source is
        /// whatever was last stored in it.
        /// </summary>
        private readonly ITriggerSourceKeeper<MuteTriggerSource> _muteTriggerSourceKeeper;
        private readonly IRemoteControlAnalyticsLogger _analyticsLogger;
        private readonly IVolumeSplitTracker _volumeSplitTracker;
        private readonly IProgramTracker _programTracker;

        public MuteStateChangedEventEventLogger(ISessionStateTracker sessionStateTracker, ITriggerSourceKeeper<MuteTriggerSource> muteTriggerSourceKeeper, IRemoteControlAnalyticsLogger analyticsLogger, IVolumeSplitTracker volumeSplitTracker, IProgramTracker programTracker)
        {
            _sessionStateTracker = sessionStateTracker;
            _muteTriggerSourceKeeper = muteTriggerSourceKeeper;
            _analyticsLogger = analyticsLogger;
            _volumeSplitTracker = volumeSplitTracker;
            _programTracker = programTracker;
        }

        public void SendLog(MuteEvent muteEvent)
        {
            // MuteLogDto arguments are positional and three of them are bools (split, binaural,
            // muted), so reordering them still compiles but silently mislabels the data; Side
            // travels beside the DTO, not inside it.
            _analyticsLogger.LogMutedStateChangedEvent(
                new MuteLogDto(
                    _programTracker.CurrentProgram.IdFromAnyHi(),
                    _muteTriggerSourceKeeper.Current,
                    muteEvent.VolumeSource,
                    _volumeSplitTracker.IsSplit,
                    _sessionStateTracker.CurrentState.IsBinaural(),
                    muteEvent.IsMuted),
                muteEvent.Side);
        }
    }
}
