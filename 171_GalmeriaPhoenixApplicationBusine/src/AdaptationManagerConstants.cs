/*
 * Keeps the adaptation manager unit name, its trimmer names and the Auto and Manual value strings
 * in one place, so code that builds or matches trimmer paths spells each string the same way.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class AdaptationManagerConstants
{
    /// <summary>
    /// This is the unit part of a path; the trimmer names below are name parts, not whole paths.
    /// </summary>
    public const string AdaptationManagerUnit = "AdaptationManager";
    
    public const string AdaptationManualStepTrimmerName = "ManualStep";
    public const string AdaptationBinauralManualStepTrimmerName = "BinauralManualStep";
    public const string AdaptationModeTrimmerName = "Mode";

    public const string StartStepTrimmerName = "StartStep";
    public const string EndStepTrimmerName = "EndStep";
    public const string StepDurationTrimmerName = "StepDuration";
    public const string ProgressTrimmerName = "Progress";
    public const string RemainingDaysTrimmerName = "RemainingDays";

    public const string ValueAuto = "Auto";
    public const string ValueManual = "Manual";
}
