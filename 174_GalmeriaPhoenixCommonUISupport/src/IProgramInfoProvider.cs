/*
 * Turns program slots, templates and rationales into display strings, and classifies templates by
 * kind (general, coil, phone, music, shadow and so on). It also answers session-based questions
 * about tinnitus and microphone availability. Most string methods take an optional locale that
 * defaults to null.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>Provides program information.</summary>
public interface IProgramInfoProvider
{
    ProgramSlot BaseProgram { get; }

    string GetProgramSlotDisplayString(ProgramSlot slot, string locale = null);

    /// <summary>
    /// Rationale, withTinnitus and locale all have defaults, so a call with only the template binds
    /// here. The slot overload below requires a rationale.
    /// </summary>
    string GetProgramDisplayString(ProgramTemplate program, Rationale rationale = null, bool withTinnitus = false, string locale = null); // 179's program manager asks for the name alone (no rationale)

    string GetProgramDisplayString(ProgramSlot slot, ProgramTemplate program, Rationale rationale, string locale = null);

    string GetProgramNameWithTinnitusString(ProgramSlot programSlot, string programName, bool withTinnitus, string locale = null);

    string GetProgramHeaderDisplayString(ProgramSlot slot, ProgramTemplate program, Rationale rationale, string locale = null);

    /// <summary>
    /// Side is nullable, so a header can be requested with no side. The overload above has no side
    /// parameter at all.
    /// </summary>
    string GetProgramHeaderDisplayString(StrictSide? side, ProgramSlot slot, ProgramTemplate program, Rationale rationale, string locale = null);

    string GetRationaleDisplayString(Rationale rationale, string locale = null);

    string GetProgramHeaderString(string program, string rationale, string locale = null);

    string GetDefaultCustomLabel(Sideable<ProgramTemplate> programs, string locale = null);

    string GetProgramAndLabelString(SlotDescription slotDescription, string locale = null);

    string GetProgramsDisplayString(ProgramSlot[] programs, string displayKeyPrefix, string locale = null);

    /// <summary>
    /// The fallback resolver defaults to null. Because it is a Func, the fallback name is produced
    /// only when the delegate is invoked.
    /// </summary>
    string GetProgramName(Sideable<InstrumentPrograms> config, int index, Func<string> noProgramNameResolver = null);

    string GetProgramBasedOnLabelKey(ProgramConfig programConfig);

    bool IsGeneralProgram(ProgramTemplate programTemplate);

    bool IsGeneralProgram(string programTemplate);

    bool IsMultiEnvironmentProgram(string programTemplate);

    bool IsManualPhone(ProgramTemplate programTemplate);

    bool IsAuditoriumProgram(ProgramTemplate programTemplate);

    bool IsCoilProgram(ProgramTemplate programTemplate);

    bool IsCoilOnlyProgram(ProgramTemplate programTemplate);

    bool IsMusicAtHomeProgram(ProgramTemplate programTemplate);

    bool IsMusicExperienceProgram(ProgramTemplate programTemplate);

    bool IsMovieTheaterProgram(ProgramTemplate programTemplate);

    bool IsLiveMusicProgram(ProgramTemplate programTemplate);

    bool IsShadowProgram(string templateName);

    bool IsTinnitusEnabled(string sessionId, ProgramSlot programSlot);

    IEnumerable<string> TelecoilTemplates { get; }

    IEnumerable<string> ManualPhoneTemplates { get; }

    /// <summary>
    /// Called with only a session id, this checks slot P1 with useCrosMode set to true.
    /// </summary>
    bool IsMicrophoneAvailableInProgram(string sessionId, ProgramSlot programSlot = ProgramSlot.P1, bool useCrosMode = true);

    bool IsLedIndicationSupportedByProgram(ProgramTemplate programTemplate, InstrumentKey instrumentKey);
}
