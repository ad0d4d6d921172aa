namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

/// <summary>
/// Serialized by name, so renaming a member changes the wire contract.
/// </summary>
public enum LocalizedEvtenoInformationType
{
    CurrentLanguage,
    InstrumentName,
    InstrumentStyle,
    FittingLevel,
    Earpiece,
    Vent,
    Hook,
    Tubing,
    ProgramId,
    ProgramName,
    ProgramRationale,
    FamilyName,
    OpenSoundTransition,
}
