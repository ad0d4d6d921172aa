/*
 * Exposes one method per remote control log point. Each method builds its event from the arguments
 * plus the provider's AnonymousDataConsent read at call time, and passes it to TrackEvent. The
 * class holds only the two injected services, so calls share no state and need no order. Events
 * that concern one instrument take a nullable Side, converted with MapToGodzilla through ?. so
 * that a null side stays null in the event.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl;

/// <summary>
/// Sends the remote control events (program, volume, mute, streaming, equalisers, booster, phone microphone, tinnitus
/// modulation), each carrying the anonymous-data consent current at call time.
/// </summary>
internal sealed class RemoteControlEventLogger : IRemoteControlEventLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public RemoteControlEventLogger(IDataEventAnalytics godzillaAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _consentProvider = consentProvider;
    }

    public void LogBoosterStateEvent(BoosterState state, int? programId) =>
        _godzillaAnalytics.TrackEvent(new BoosterStateEvent(_consentProvider.AnonymousDataConsent, state, programId));

    /// <summary>
    /// Note the argument order: the equaliser events take the consent last, unlike most events
    /// here, which take it first.
    /// </summary>
    public void LogMicrophoneEqualiserValuesChangedEvent(bool restoreUsed, BandsLevels entryBandsLevel, BandsLevels exitBandsLevel, int? programId) =>
        _godzillaAnalytics.TrackEvent(new MicrophoneEqualiserValuesChangedEvent(restoreUsed, entryBandsLevel, exitBandsLevel, programId, _consentProvider.AnonymousDataConsent));

    public void LogMultipleTVAOrEduMicListEvent(int numberOfDevicesPaired) =>
        _godzillaAnalytics.TrackEvent(new MultipleTvaOrEduMicListEvent(_consentProvider.AnonymousDataConsent, numberOfDevicesPaired));

    public void LogTVAOrEduMicNameChangedEvent() =>
        _godzillaAnalytics.TrackEvent(new TvaOrEduMicNameChangedEvent(_consentProvider.AnonymousDataConsent));

    public void LogActiveTVAOrEduMicChangedEvent(ActiveTvaOrEduMicChangedEventSource source) =>
        _godzillaAnalytics.TrackEvent(new ActiveTvaOrEduMicChangedEvent(_consentProvider.AnonymousDataConsent, source));

    public void LogBasicSoundToolUsageEvent(BasicSoundToolUsageEventData data) =>
        _godzillaAnalytics.TrackEvent(new BasicSoundToolUsageEvent(_consentProvider.AnonymousDataConsent, data));

    public void LogPhoneMicStateEvent(PhoneMicState state, int? programId) =>
        _godzillaAnalytics.TrackEvent(new PhoneMicStateEvent(_consentProvider.AnonymousDataConsent, state, programId));

    /// <summary>
    /// The event unpacks the description into ProgramId and ProgramLabel. A null side yields a null
    /// Side in the event.
    /// </summary>
    public void LogProgramChangedEvent(Side? side, ProgramChangedEventDescription currentProgramChangedEvent) =>
        _godzillaAnalytics.TrackEvent(new ProgramChangedEvent(_consentProvider.AnonymousDataConsent, side?.MapToGodzilla(), currentProgramChangedEvent));

    /// <summary>
    /// The event keeps the collection reference as given, without copying it.
    /// </summary>
    public void LogProgramsStateChangedEvent(Side? side, IReadOnlyCollection<ProgramLogData> programs) =>
        _godzillaAnalytics.TrackEvent(new ProgramsStateChangedEvent(_consentProvider.AnonymousDataConsent, side?.MapToGodzilla(), programs));

    /// <summary>
    /// The event also records the collection's Count as NumberOfDisconnections, so three time
    /// stamps give 3. A null collection would throw when Count is read.
    /// </summary>
    public void LogRepetitiveDisconnectionEvent(IReadOnlyCollection<DateTimeOffset> timeStampsDisconnectionsList) =>
        _godzillaAnalytics.TrackEvent(new RepetitiveDisconnectionEvent(_consentProvider.AnonymousDataConsent, timeStampsDisconnectionsList));

    /// <summary>
    /// The streaming type is sent as its enum member name.
    /// </summary>
    public void LogStreamingChangedEvent(TypeOfStreaming typeOfStreaming) =>
        _godzillaAnalytics.TrackEvent(new StreamingChangedEvent(_consentProvider.AnonymousDataConsent, typeOfStreaming));

    /// <summary>
    /// On top of the shared equaliser payload, programCategory is sent as its member name, under
    /// the StreamingEqualizerUsage event name.
    /// </summary>
    public void LogStreamingEqualiserValuesChangedEvent(bool restoreUsed, BandsLevels entryBandsLevel, BandsLevels exitBandsLevel, int? programId, ProgramCategory programCategory) =>
        _godzillaAnalytics.TrackEvent(new StreamingEqualiserValuesChangedEvent(restoreUsed, entryBandsLevel, exitBandsLevel, programId, programCategory, _consentProvider.AnonymousDataConsent));

    /// <summary>
    /// The event folds isBinaural and isSplit into one IsMerged value: not binaural gives OneHi
    /// whatever isSplit is, binaural and split gives False, and binaural and not split gives True.
    /// volumeType is sent as its name, or null.
    /// </summary>
    public void LogVolumeChangedEvent(Side? side, int programId, VolumeType? volumeType, int? volumeLevel, bool isSplit, bool isBinaural, bool isStreamingActive) =>
        _godzillaAnalytics.TrackEvent(new VolumeChangedEvent(_consentProvider.AnonymousDataConsent, side?.MapToGodzilla(), programId, volumeType, volumeLevel, isSplit, isBinaural, isStreamingActive));

    /// <summary>
    /// Unlike the volume event, the muted event takes a non-nullable VolumeType and no streaming
    /// flag.
    /// </summary>
    public void LogMutedStateChangedEvent(Side? side, int programId, VolumeType volumeType, bool isMuted, bool isSplit, bool isBinaural) =>
        _godzillaAnalytics.TrackEvent(new MutedStateChangedEvent(_consentProvider.AnonymousDataConsent, side?.MapToGodzilla(), programId, volumeType, isMuted, isSplit, isBinaural));

    public void LogPersistentVolumeControlChangedEvent(bool isEnabled, PersistentVolumeControlChangedTriggeredBy triggerSource) =>
        _godzillaAnalytics.TrackEvent(new PersistentVolumeControlChangedEvent(_consentProvider.AnonymousDataConsent, isEnabled, triggerSource));

    public void LogModulationChangedEvent(TinnitusModulationType modulationType) =>
        _godzillaAnalytics.TrackEvent(new TinnitusModulationChangedEvent(_consentProvider.AnonymousDataConsent, modulationType));

    /// <summary>
    /// The consent goes last here. The two flags say which side was disconnected, and both may be
    /// true.
    /// </summary>
    public void LogDisconnectedVolumeSliderTappedEvent(bool isLeftDisconnected, bool isRightDisconnected) =>
        _godzillaAnalytics.TrackEvent(new DisconnectedVolumeSliderTappedEvent(isLeftDisconnected, isRightDisconnected, _consentProvider.AnonymousDataConsent));

    /// <summary>
    /// programId is a plain int here, while the booster and phone microphone events accept a null
    /// program id.
    /// </summary>
    public void LogTinnitusModulationState(int programId, bool modulationEnabled, TinnitusModulationType modulationType) =>
        _godzillaAnalytics.TrackEvent(new TinnitusModulationStateEvent(_consentProvider.AnonymousDataConsent, programId, modulationEnabled, modulationType));
}
