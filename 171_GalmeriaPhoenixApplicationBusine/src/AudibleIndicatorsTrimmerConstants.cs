/*
 * Names the indicator units, the on/off trimmers for each audible indicator, and the identifiers
 * of the sounds that go with them, so callers share one spelling of each string. Each trimmer
 * constant sits beside the demo identifier for the same indicator. Some indicators also have a
 * spoken identifier. Enable and Disable strings at the end give the values those trimmers take.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class AudibleIndicatorsTrimmerConstants
{
    /// <summary>
    /// These are two different unit strings, the general indicator unit and the end-user settings
    /// unit. Nothing here records which trimmer below belongs to which unit.
    /// </summary>
    public const string IndicatorGeneralUnit = "IndicatorGeneral";
    public const string IndicatorGeneralSEUSUnit = "EndUserSettings";
    public const string IndicatorFrequencyTrimmer = "IndicatorFrequency";
    public const string IndicatorLevelTrimmer = "IndicatorLevel";
    public const string SpokenNotificationLevel = "SpokenNotificationLevel";

    /// <summary>
    /// From here on the constants come in groups: a trimmer name, whose value ends in OnOff or
    /// Available, followed by the demo identifier, and sometimes a spoken identifier, for the same
    /// indicator.
    /// </summary>
    public const string StartupBeepTrimmer = "StartupBeepOnOff";
    public const string StartupBeepDemoId = "JingleBeep";

    public const string ShutdownBeepTrimmer = "ShutdownBeepOnOff";
    public const string ShutdownBeepDemoId = "ShutdownBeep";
    public const string ShutdownSpokenDemoId = "power_off";

    public const string VolumePreferredBeepTrimmer = "PreferredVolumeControlOnOff";
    public const string VolumePreferredBeepDemoId = "PreferredVolumeBeep";

    public const string VolumeLimitBeepTrimmer = "VolumeControlLimitOnOff";
    public const string VolumeLimitBeepDemoId = "MinMaxVolumeBeep";

    public const string VolumeEmitClicksTrimmer = "VolumeControlClickOnOff";
    public const string VolumeEmitClicksDemoId = "ClicksBeep";

    public const string VolumeMuteBeepTrimmer = "MuteToneOnOff";
    public const string VolumeMuteBeepDemoId = "MuteBeep";

    /// <summary>
    /// The tinnitus groups match the three volume groups above, each with its own trimmer name and
    /// demo identifier.
    /// </summary>
    public const string TinnitusVolumePreferredBeepTrimmer = "TinnitusPreferredVolumeControlOnOff";
    public const string TinnitusVolumePreferredBeepDemoId = "TinnitusPreferredVolumeBeep";

    public const string TinnitusVolumeLimitBeepTrimmer = "TinnitusVolumeControlLimitOnOff";
    public const string TinnitusVolumeLimitBeepDemoId = "TinnitusMinMaxVolumeBeep";

    public const string TinnitusVolumeEmitClicksTrimmer = "TinnitusVolumeControlClickOnOff";
    public const string TinnitusVolumeEmitClicksDemoId = "TinnitusClicksBeep";

    public const string ProgramChangeBeepTrimmer = "ProgramChangeBeepOnOff";
    public const string ProgramChangeBeepDemoId = "ProgramChangeBeep";
    public const string ProgramChangeSpokenDemoId = "program_2";

    /// <summary>
    /// Spoken identifiers are written in lower case with underscores, while beep identifiers use
    /// capitalised words. The two kinds are separate strings even for the same warning.
    /// </summary>
    public const string BatteryPreWarningBeepTrimmer = "BatteryPreWarningBeepOnOff";
    public const string BatteryPreWarningBeepDemoId = "BatteryLowPreWarningBeep";
    public const string BatteryPreWarningSpokenId = "battery_pre_warning";

    public const string BatteryFinalWarningBeepTrimmer = "BatteryFinalWarningBeepOnOff"; 
    public const string BatteryFinalWarningBeepDemoId = "BatteryLowBeep";
    public const string BatteryFinalWarningSpokenDemoId = "battery_final_warning";

    /// <summary>
    /// The 20 and 30 percent warnings have one identifier each, in the spoken style, and no
    /// separate beep identifier.
    /// </summary>
    public const string BatteryWarning20PercentTrimmer = "BatteryWarning20PercentOnOff";
    public const string BatteryWarning20PercentDemoId = "battery_20_percent";

    public const string BatteryWarning30PercentTrimmer = "BatteryWarning30PercentOnOff";
    public const string BatteryWarning30PercentDemoId = "battery_30_percent";

    public const string BatteryStartupPackageTrimmer = "BatteryStartupPackageOnOff";
    public const string BatteryStartupPackageDemoId = "battery_not_fully_charged";

    public const string AnswerCallBeepsTrimmer = "AnswerCallBeepOnOff";
    public const string AnswerCallBeepsDemoId = "AnswerCallBeep";

    public const string DeclineCallBeepsTrimmer = "DeclineEndCallBeepOnOff";
    public const string DeclineCallBeepsDemoId = "RejectOrEndCallBeep";

    /// <summary>
    /// Unlike its neighbours, this constant has no Trimmer suffix, though its value still ends in
    /// OnOff.
    /// </summary>
    public const string ReplaceWaxFilter = "ReplaceWaxFilterOnOff";
    public const string ReplaceWaxFilterDemoId = "ReplaceWaxFilterSpoken";

    public const string FlightModeBeepTrimmer = "FlightModeBeepAvailable";
    public const string FlightModeBeepDemoId = "FlightModeBeep";

    public const string ErrorModeBeepTrimmer = "ErrorModeBeepAvailable";
    public const string ErrorModeBeepDemoId = "ErrorModeBeep";
    public const string ErrorModeSpokenDemoId = "service_needed";

    /// <summary>
    /// Both constants are on/off values for the trimmers above. Enable is the same literal that
    /// PushButtonTrimmerHelper.ExtractTrimmerValue tests for true.
    /// </summary>
    public const string TrueValue = "Enable";
    public const string FalseValue = "Disable";

    /// <summary>
    /// These are separate enable/disable strings for the spoken and tonal forms, distinct from
    /// TrueValue and FalseValue.
    /// </summary>
    public const string EnableSpoken = "enable_spoken";
    public const string DisableSpoken = "disable_spoken";

    public const string EnableTonal = "enable_tonal";
    public const string DisableTonal = "disable_tonal";
}
