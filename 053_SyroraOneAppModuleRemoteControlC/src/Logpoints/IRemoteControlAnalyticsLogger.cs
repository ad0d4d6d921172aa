/*
 * Declares the analytics logging contract for remote control features. Each method records one
 * kind of event: program, volume, mute, streaming, equaliser, booster, phone microphone or
 * TvaOrEduMic changes. Callers pass either the new state or the values before and after a change.
 * Many calls also carry an optional program id and what triggered the change.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Events.MutedStateChanged;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.InternalFramework;
using System.Collections.Generic;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using VolumeSource = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource;
using ProgramCategory = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program.ProgramCategory;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints;

public interface IRemoteControlAnalyticsLogger
{
	void LogTvaOrEduMicNameChangedEvent();
	void LogMutedStateChangedEvent(MuteLogDto muteLogDto, Side side);
	/// <summary>
	/// The entry and exit band levels let one call record both the before and after values of a
	/// change; programId may be null.
	/// </summary>
	void LogStreamingEqualiserValuesChangedEvent(
		bool restoreUsed, BandsLevels entryBandsLevels, BandsLevels exitBandsLevels, int? programId, ProgramCategory programCategory);
	void LogMicrophoneEqualiserValuesChangedEvent(
		bool restoreUsed, BandsLevels entryBandsLevels, BandsLevels exitBandsLevels, int? programId);
	void LogBasicSoundToolUsage(int? programId, VolumeSource volumeSource, FeatureType featureType, bool isActive, bool isMerged);
	void LogActiveTvaOrEduMicChangedEvent(ActiveTvaOrEduMicChangedEventSource source);
	/// <summary>
	/// Only the incorrectly paired count is nullable; the other counts are required.
	/// </summary>
	void LogMultipleTvaOrEduMicListEvent(int numberOfDevicesPaired, int? numberOfDevicesPairedIncorrectly, bool isBinaural, int numberOfConnectedHi);
	/// <summary>
	/// Side is nullable here, while LogProgramsState and LogMutedStateChangedEvent always take a
	/// side.
	/// </summary>
	void LogProgramChangedEvent(
		ProgramChangedEventDescription previousProgram, ProgramChangedEventDescription currentProgram, Side? side);
	void LogStreamingChangedEvent(TypeOfStreaming type, StreamingChangedTriggerSource triggerSource);
	void LogVolumeChangedEvent(VolumeChangedDto volumeChangedDto);
	void LogBoosterState(BoosterState state, int? programId, BoosterChangedTriggerSource triggerSource);
	void LogProgramsState(IReadOnlyCollection<HearingAidProgram> programs, ProgramsChangedTriggerSource triggerSource, Side side);
	void LogPhoneMicState(PhoneMicState state, int? programId, PhoneMicChangedTriggerSource triggerSource);
}
