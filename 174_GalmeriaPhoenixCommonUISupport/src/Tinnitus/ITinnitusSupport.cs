using Galmeria.Phoenix.BusinessLogic;

#nullable enable

namespace Galmeria.Phoenix.CommonUI.Support.Tinnitus;

/// <summary>
/// Nullable annotations are enabled for this file, so the string session id parameters are
/// non-nullable. Most queries take a session id, but IsTinnitusFSVMReadOnly and
/// IsTinnitusConfigurable take no arguments at all. Safety level has two forms: the Sideable
/// variant reports each side separately, while the bool variant folds both sides into a single
/// answer. Both forms query the instrument for current state rather than reading cached data.
/// </summary>
public interface ITinnitusSupport
{
  /// <summary>
  /// Gets value indicating if tinnitus is supported.
  /// </summary>
  bool IsTinnitusSupported(string sessionId);

  /// <summary>
  /// Gets value indicating if tinnitus is supported on specified program slot.
  /// </summary>
  bool IsTinnitusSupportedOnProgram(string sessionId, ProgramSlot slot);

  /// <summary>
  /// Gets value indicating if tinnitus is supported on active program.
  /// </summary>
  bool IsTinnitusSupportedOnActiveProgram(string sessionId);

  /// <summary>
  /// Gets value indicating whether tinnitus functional settings visual minimizing must be done only in yes state.
  /// </summary>
  bool IsTinnitusFSVMReadOnly();

  /// <summary>
  /// Gets value indicating whether tinnitus tab must be in indifferent in no mode otherwise gets value indicating whether tinnitus must be in readonly state based on the fact that
  /// hearing aid must been turned off the WRR(wind reduction) in all programs before tinnitus sound push.
  /// We call it indifferent because in general after requests to set tinnitus off until applying request in intermediate state there is confirmation that some
  /// response to request has been gotten, but these responses are different, from bool Tinnitus frot first request to appropriate bool state for the rest
  /// </summary>
  bool IsTinnitusReadOnly(string sessionId);

  /// <summary>
  /// Unlike IsTinnitusSupported and IsTinnitusReadOnly, this query takes no session id.
  /// </summary>
  bool IsTinnitusConfigurable();

  /// <summary>
  /// Gets value indicating whether tinnitus is on in any program.
  /// </summary>
  bool IsTinnitusOn(string sessionId);

  /// <summary>
  /// Gets value indicating whether tinnitus is on on specific input program.
  /// </summary>
  bool IsTinnitusOn(string sessionId, ProgramSlot slot);

  /// <summary>
  /// Gets value indicating whether tinnitus is muted until return.
  /// </summary>
  bool IsTinnitusMuted(string sessionId);
  
  /// <summary>
  /// Gets value indicating whether microphone is muted for specific input program.
  /// </summary>
  bool IsMicrophoneMuted(string sessionId, ProgramSlot slot = ProgramSlot.Current); // 179 BasicFitting/TransientNoiseAttenuation ask without a slot (the active program)

  /// <summary>
  /// Gets value indicating whether microphone is muted in any of available programs.
  /// </summary>
  public bool IsMicrophoneMutedInAnyProgram(string sessionId);

  /// <summary>
  /// Gets program slots on which tinnitus is active.
  /// </summary>
  IEnumerable<ProgramSlot> GetActiveTinnitusProgramSlots(string sessionId);

  /// <summary>
  /// Gets program slots on which tinnitus is deactivated.
  /// </summary>
  IEnumerable<ProgramSlot> GetDeactivatedTinnitusProgramSlots(string sessionId);

  /// <summary>
  /// Gets value indicating whether microphone volume control is available.
  /// </summary>
  public IEnumerable<ProgramSlot> MicrophoneVolumeControlPrograms(string sessionId);

  /// <summary>
  /// Gets value indicating whether safety level is exceeded in at least one of programs.
  /// This method requests current state of safety level from the instrument.
  /// </summary>
  Sideable<bool> IsSafetyLevelExceededOnAnyProgramSideable(string sessionId, bool atMaxVolumeControl = false);

  /// <summary>
  /// Gets value indicating whether safety level is exceeded in at least one of programs.
  /// This method requests current state of safety level from the instrument.
  /// NOTE: In theory, actual state of sides might differ, but not expected to happen in the practice.
  /// </summary>
  bool IsSafetyLevelExceededOnAnyProgram(string sessionId, bool atMaxVolumeControl = false);

  /// <summary>
  /// Gets dictionary for mapping between program and Tinnitus sound name.
  /// </summary>
  public IDictionary<ProgramSlot, string> GetProgramSlotToTinnitusSoundNameMap(string sessionId);

  /// <summary>
  /// Gets volume control status (NOTE: This method gets latest value from instrument.)
  /// </summary>
  Sideable<bool> GetVolumeControlStatus(string sessionId);

  /// <summary>
  /// Gets current tinnitus wearing times.
  /// </summary>
  IEnumerable<TinnitusWearingTimes> GetWearingTimes(string sessionId);

  /// <summary>
  /// Returns nothing, so callers learn no outcome from the call itself. It is scoped to one session
  /// by its id.
  /// </summary>
  void PerformMandatoryTinnitusAdjustment(string sessionId);

  /// <summary>
  /// Determines whether nature sound is selected both sides.
  /// </summary>
  bool IsNatureSoundSelected(string fittingSessionId);

  /// <summary>
  /// This is the only member taking a trimmer-changed event from the business tier facade instead
  /// of a session id.
  /// </summary>
  bool IsTinnitusVolumeChangedForActiveProgram(Application.BusinessTierFacade.TrimmerChangedEvent eventData);
}

#nullable restore
