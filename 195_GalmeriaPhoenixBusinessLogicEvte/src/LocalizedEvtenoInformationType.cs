/*
 * Tags the kind of each localized string. Members 0 to 12 are numbered by position, 13 to 28 are
 * written out, and the names after the comment are aliases of earlier members.
 */
namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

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
    /// <summary>
    /// 13 continues the implicit run, since OpenSoundTransition is 12, so the explicit numbering
    /// leaves no gap or overlap.
    /// </summary>
    PsapVersion = 13,
    LocalizedHearingDeviceSettingsSummary = 14,
    LocalLifestyleAdviceReduceEnvironmentNoise = 15,
    LocalizedMaskingSignalMessage = 16,
    LocalLifestyleAdviceListeningEnvironments = 17,
    LocalLifestyleAdviceTakeOffHearingDevice = 18,
    LocalLifestyleAdviceEarMolds = 19,
    LocalizedModificationsSummary = 20,
    RemainingAainPeriod = 21,
    HearingDeviceVersion = 22,
    RemoteControlVersion = 23,
    ProductFamilyName = 24,
    HearingDeviceModelName = 25,
    HearingDeviceSerialNumber = 26,
    RemoteControlModelName = 27,
    RemoteControlSerialNumber = 28,
    // Names callers use
    Label = CurrentLanguage,
    HipcStyle = InstrumentStyle,
    HipcEarpiece = Earpiece,
    HipcHook = Hook,
    HipcVent = Vent,
    HipcFittingLevel = FittingLevel,
    HipcProductModel = InstrumentName,
    HipcGenericModel = FamilyName,
    ProgramTransition = OpenSoundTransition,
}
