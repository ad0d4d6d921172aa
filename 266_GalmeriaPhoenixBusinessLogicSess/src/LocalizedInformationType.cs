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
    DataLogging,
    PsapVersion = 18,
    LocalizedHearingDeviceSettingsSummary = 19,
    LocalLifestyleAdviceReduceEnvironmentNoise = 20,
    LocalizedMaskingSignalMessage = 21,
    LocalLifestyleAdviceListeningEnvironments = 22,
    LocalLifestyleAdviceTakeOffHearingDevice = 23,
    LocalLifestyleAdviceEarMolds = 24,
    LocalizedModificationsSummary = 25,
    RemainingAainPeriod = 26,
    HearingDeviceVersion = 27,
    RemoteControlVersion = 28,
    ProductFamilyName = 29,
    HearingDeviceModelName = 30,
    HearingDeviceSerialNumber = 31,
    RemoteControlModelName = 32,
    RemoteControlSerialNumber = 33,
    InstrumentLoggingRemovedReason = 34,
    SubjectAudiogramStatusSummary = 35,
    LatestPropertyListValidation = 36,
    LastSessionStatus = 37,
    // The names 179's SaveSettingsModule fills the saved session's information by: the instrument's name (ProductName), its
    // family and fitting-level name parts, the selection line, the initial/follow-up fitting text, the program's name and rationale,
    // the client-profile service text and the current locale (as the entries above); own: the two program receivers, the BTE receiver
    // and the program slot text (ProgramMode)
    ProductName = InstrumentName,
    InstrumentFamily = FamilyName,
    InstrumentFamilyLevel = FittingLevel,
    SelectionInformation = Selection,
    VersionInfo = Fitting,
    ProgramType = ProgramName,
    SteeringMode = ProgramRationale,
    FittingService = ClientProfile,
    LocalizationSetting = CurrentLanguage,
    InstrumentReciever0 = 40,
    InstrumentReciever1 = 41,
    InstrumentBTEReceiver = 42,
    ProgramMode = 43,
}
