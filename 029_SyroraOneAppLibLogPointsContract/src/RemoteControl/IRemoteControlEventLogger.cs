/*
 * Contract for logging sound-control events: booster and phone mic state, equaliser edits, TVA or
 * EduMic devices, program and volume changes, streaming type, disconnections and tinnitus
 * modulation. programId is nullable in some methods and required in others, so callers must check
 * each signature.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl;

public interface IRemoteControlEventLogger
{
    void LogBoosterStateEvent(BoosterState state, int? programId);

    /// <summary>
    /// An equaliser change is reported as two BandsLevels, one for entry and one for exit, plus
    /// whether restore was used.
    /// </summary>
    void LogMicrophoneEqualiserValuesChangedEvent(bool restoreUsed, BandsLevels entryBandsLevel, BandsLevels exitBandsLevel, int? programId);

    void LogMultipleTVAOrEduMicListEvent(int numberOfDevicesPaired);

    void LogTVAOrEduMicNameChangedEvent();

    void LogActiveTVAOrEduMicChangedEvent(ActiveTvaOrEduMicChangedEventSource source);

    void LogBasicSoundToolUsageEvent(BasicSoundToolUsageEventData data);

    void LogPhoneMicStateEvent(PhoneMicState state, int? programId);

    void LogProgramChangedEvent(Side? side, ProgramChangedEventDescription currentProgramChangedEvent);

    void LogProgramsStateChangedEvent(Side? side, IReadOnlyCollection<ProgramLogData> programs);

    /// <summary>
    /// Takes the collected disconnection timestamps as a read-only collection.
    /// </summary>
    void LogRepetitiveDisconnectionEvent(IReadOnlyCollection<DateTimeOffset> timeStampsDisconnectionsList);

    void LogStreamingChangedEvent(TypeOfStreaming typeOfStreaming);

    /// <summary>
    /// Same shape as the microphone equaliser event, with the ProgramCategory added.
    /// </summary>
    void LogStreamingEqualiserValuesChangedEvent(bool restoreUsed, BandsLevels entryBandsLevel, BandsLevels exitBandsLevel, int? programId, ProgramCategory programCategory);

    /// <summary>
    /// volumeType and volumeLevel are nullable here, unlike LogMutedStateChangedEvent, which
    /// requires a volumeType.
    /// </summary>
    void LogVolumeChangedEvent(
        Side? side,
        int programId,
        VolumeType? volumeType,
        int? volumeLevel,
        bool isSplit,
        bool isBinaural,
        bool isStreamingActive);

    void LogMutedStateChangedEvent(
        Side? side,
        int programId,
        VolumeType volumeType,
        bool isMuted,
        bool isSplit,
        bool isBinaural);

    void LogPersistentVolumeControlChangedEvent(
        bool isEnabled,
        PersistentVolumeControlChangedTriggeredBy triggerSource);

    void LogModulationChangedEvent(TinnitusModulationType modulationType);

    void LogDisconnectedVolumeSliderTappedEvent(bool isLeftDisconnected, bool isRightDisconnected);

    void LogTinnitusModulationState(int programId, bool modulationEnabled, TinnitusModulationType modulationType);
}
