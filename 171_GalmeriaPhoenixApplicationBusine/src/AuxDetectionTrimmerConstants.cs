/*
 * Names the auxiliary detection unit and its trimmers. It also gives the exact value strings for
 * the GMR detection and auto phone program trimmers.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class AuxDetectionTrimmerConstants
{
    public const string AuxDetectionUnit = "AuxDetection";

    public const string AutoPhoneAssignmentTrimmer = "AssignAutoPhoneProgram";

    public const string GmrDetectionTrimmerName = "GmrDetection";
    public const string GmrDetectionTrimmerValueEnable = "Enable";
    public const string GmrDetectionTrimmerValueDisable = "Disable";

    /// <summary>
    /// Off and MT are the only auto phone program values defined here.
    /// </summary>
    public const string AutoPhoneProgramTrimmerName = "AutoPhoneProgram";
    public const string AutoPhoneProgramTrimmerValueOff = "Off";
    public const string AutoPhoneProgramTrimmerValueMT = "MT";

    /// <summary>
    /// There are two separate balance trimmer names; only the second carries the AutoPhone prefix.
    /// </summary>
    public const string MTBalanceTrimmerName = "MTBalance";
    public const string AutoPhoneMTBalanceTrimmerName = "AutoPhoneMTBalance";
}
