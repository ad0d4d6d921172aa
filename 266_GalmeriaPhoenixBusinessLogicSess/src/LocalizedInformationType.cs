namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

public enum LocalizedInformationType
{
    // Common Informations
    InstrumentName = 0,
    /// <summary>
    /// Numbers follow implicitly from InstrumentName = 0; inserting a member renumbers every later
    /// one.
    /// </summary>
    Selection,
    Fitting,
    ClientProfile,
    RemoteControl,
    CurrentLanguage,
    // Program Informations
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
    DataLogging
}
