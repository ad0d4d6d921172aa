/*
 * Adapts module-side data to the event logger's calls for analytics. Each public method converts
 * its arguments, through LogPointsConverters or the private mappers into the log-points model
 * types, and forwards exactly one event. Four trigger-source keepers are injected, and each is
 * reset to its default when its event is logged, so a source set for one change is not carried
 * into the next. Mute, booster and volume reset before forwarding, and program resets after. The
 * streaming equaliser availability controller is queried once per program when program state is
 * logged.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming.ConditionController;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Events.MutedStateChanged;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Helpers;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using BandsLevelsLogPoints = Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.BandsLevels;
using LogTriggerSource = Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.TriggerSource;
using ProgramChangedEventDescriptionLogPoints =
    Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.ProgramChangedEventDescription;
using ProgramLogDataLogPoints = Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.ProgramLogData;
using VolumeSource = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource;
using ProgramCategory = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program.ProgramCategory;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints;

/// <summary>
/// The keepers share state with whatever code sets their Current values; a reset here returns each
/// to its Default, for example the program keeper to UserInteraction.
/// </summary>
internal sealed class RemoteControlAnalyticsLogger(
    IRemoteControlEventLogger remoteControlEventLogger,
    ITriggerSourceKeeper<ProgramChangeTriggerSource> programTriggerSourceKeeper,
    ITriggerSourceKeeper<LogTriggerSource> volumeChangeSourceKeeper,
    ITriggerSourceKeeper<BoosterChangedTriggerSource> soundBoosterSourceKeeper,
    ITriggerSourceKeeper<MuteTriggerSource> muteTriggerSourceKeeper,
    IStreamingEqualiserAvailabilityController streamingEqualiserAvailability)
    : IRemoteControlAnalyticsLogger
{
    public void LogTvaOrEduMicNameChangedEvent()
    {
        remoteControlEventLogger.LogTVAOrEduMicNameChangedEvent();
    }

    public void LogStreamingEqualiserValuesChangedEvent(bool restoreUsed, BandsLevels? entryBandsLevels,
        BandsLevels? exitBandsLevels,
        int? programId, ProgramCategory programCategory)
    {
        // Both band snapshots use the same mapper, keeping Low, Mid, High order, and the program
        // category is converted through LogPointsConverters.
        var entryBandLevels = MapBandsLevelsToLogPointsType(entryBandsLevels);
        var exitBandLevels = MapBandsLevelsToLogPointsType(exitBandsLevels);

        remoteControlEventLogger.LogStreamingEqualiserValuesChangedEvent(
            restoreUsed, entryBandLevels, exitBandLevels,
            programId, LogPointsConverters.ToGodzillaProgramCategory(programCategory));
    }

    public void LogMicrophoneEqualiserValuesChangedEvent(bool restoreUsed, BandsLevels? entryBandsLevels,
        BandsLevels? exitBandsLevels, int? programId)
    {
        // Same conversion as the streaming variant, but with no program category.
        remoteControlEventLogger.LogMicrophoneEqualiserValuesChangedEvent(
            restoreUsed, MapBandsLevelsToLogPointsType(entryBandsLevels), MapBandsLevelsToLogPointsType(exitBandsLevels), programId);
    }

    public void LogBasicSoundToolUsage(int? programId, VolumeSource volumeSource, FeatureType featureType,
        bool isActive, bool isMerged)
    {
        var volumeTypeString = LogPointsConverters.ToVolumeTypeString(volumeSource);
        // The tool type and the auto flag both come from one GetToolData call, which combines the
        // feature type with the active and merged flags.
        var toolData = LogPointsConverters.GetToolData(featureType, isActive, isMerged);
        var data = new BasicSoundToolUsageEventData(programId, volumeTypeString, toolData.type, toolData.isAuto);

        remoteControlEventLogger.LogBasicSoundToolUsageEvent(data);
    }

    public void LogMutedStateChangedEvent(MuteLogDto muteLogDto, Side side)
    {
        // The keeper is cleared, so a stale source is not attached to a later change.
        muteTriggerSourceKeeper.ResetToDefault();
        // A missing program id is sent as 0, and the volume source is converted to the log enum.
        remoteControlEventLogger.LogMutedStateChangedEvent(
            side, muteLogDto.ProgramId.GetValueOrDefault(), muteLogDto.VolumeSource.ToGodzillaVolumeSource(), muteLogDto.IsMuted,
            muteLogDto.IsSplitted, muteLogDto.IsBinaural);
    }

    public void LogActiveTvaOrEduMicChangedEvent(ActiveTvaOrEduMicChangedEventSource source)
    {
        remoteControlEventLogger.LogActiveTVAOrEduMicChangedEvent(source);
    }

    public void LogMultipleTvaOrEduMicListEvent(int numberOfDevicesPaired, int? numberOfDevicesPairedIncorrectly, bool isBinaural,
        int numberOfConnectedHi)
    {
        remoteControlEventLogger.LogMultipleTVAOrEduMicListEvent(numberOfDevicesPaired);
    }

    /// <summary>
    /// The event carries the program changed to; the trigger source is reset, so the next change
    /// starts from UserInteraction.
    /// </summary>
    public void LogProgramChangedEvent(ProgramChangedEventDescription? previousProgram,
        ProgramChangedEventDescription? currentProgram, Side? side)
    {
        remoteControlEventLogger.LogProgramChangedEvent(side,
            MapProgramChangedEventDescriptionToLogPointsType(currentProgram));

        programTriggerSourceKeeper.ResetToDefault();
    }

    public void LogStreamingChangedEvent(TypeOfStreaming type, StreamingChangedTriggerSource triggerSource)
    {
        remoteControlEventLogger.LogStreamingChangedEvent(type);
    }

    /// <summary>
    /// The keeper is cleared, so a stale source is not attached to a later change.
    /// </summary>
    public void LogBoosterState(BoosterState state, int? programId, BoosterChangedTriggerSource triggerSource)
    {
        soundBoosterSourceKeeper.ResetToDefault();
        remoteControlEventLogger.LogBoosterStateEvent(state, programId);
    }

    public void LogProgramsState(IReadOnlyCollection<HearingAidProgram> programs, ProgramsChangedTriggerSource triggerSource, Side side)
    {
        // Each program passes through two mappers: first to ProgramLogData, with its category
        // string and equaliser availability, then to the log-points type. ToList runs both for
        // every program before the event is sent, and an empty collection logs an empty list.
        var programLogDataList = programs
            .Select(CreateProgramLogData)
            .Select(MapProgramLogDataToLogPointsType)
            .ToList();
        remoteControlEventLogger.LogProgramsStateChangedEvent(side, programLogDataList);
    }

    /// <summary>
    /// Resetting the keeper here only affects later volume events. IsMerged is "OneHi" with one
    /// instrument, else whether the slider is merged.
    /// </summary>
    public void LogVolumeChangedEvent(VolumeChangedDto volumeChangedDto)
    {
        volumeChangeSourceKeeper.ResetToDefault();
        // The first flag is true only for "False" (split), and the second is false only for
        // "OneHi". For example, "True" sends false and true, and the DTO's empty default also
        // sends false and true. A null program id becomes 0.
        remoteControlEventLogger.LogVolumeChangedEvent(volumeChangedDto.Side, volumeChangedDto.ProgramId.GetValueOrDefault(),
            volumeChangedDto.VolumeType, volumeChangedDto.VolumeLevel, volumeChangedDto.IsMerged == bool.FalseString,
            volumeChangedDto.IsMerged != "OneHi", volumeChangedDto.IsStreamingActive);
    }

    public void LogPhoneMicState(PhoneMicState state, int? programId, PhoneMicChangedTriggerSource triggerSource)
    {
        remoteControlEventLogger.LogPhoneMicStateEvent(state, programId);
    }

    private ProgramLogData CreateProgramLogData(HearingAidProgram program)
    {
        // NoStreaming and any unlisted category become "Generic"; OnlyStreaming and
        // StreamingAndMic both become "Streaming".
        var category = program.ProgramCategory switch
        {
            ProgramCategory.NoStreaming => "Generic",
            ProgramCategory.OnlyStreaming => "Streaming",
            ProgramCategory.StreamingAndMic => "Streaming",
            _ => "Generic"
        };

        return new ProgramLogData(
            program.Id,
            category,
            program.IsBoostable,
            program.IsTinnitus,
            streamingEqualiserAvailability.IsStreamingEqualizerAvailable(program)
        );
    }

    /// <summary>
    /// Copies the three levels in Low, Mid, High order, matching the constructor order of the local
    /// BandsLevels.
    /// </summary>
    private BandsLevelsLogPoints MapBandsLevelsToLogPointsType(BandsLevels? bandsLevels)
    {
        return new BandsLevelsLogPoints(bandsLevels.Low, bandsLevels.Mid, bandsLevels.High);
    }

    private ProgramChangedEventDescriptionLogPoints MapProgramChangedEventDescriptionToLogPointsType(
        ProgramChangedEventDescription eventDescription)
    {
        // Copies the id and label unchanged.
        return new ProgramChangedEventDescriptionLogPoints(eventDescription.ProgramId, eventDescription.ProgramLabel);
    }

    private ProgramLogDataLogPoints MapProgramLogDataToLogPointsType(ProgramLogData programLogData)
    {
        // Field-by-field copy into the log-points type, with no values changed.
        return new ProgramLogDataLogPoints(
            programLogData.Id,
            programLogData.Category,
            programLogData.IsBoostable,
            programLogData.IsTinnitus,
            programLogData.IsStreamigEqualizerAvailable
        );
    }
}
