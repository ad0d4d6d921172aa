/*
 * Gives the units, the on/off trimmer names and the demo sound identifiers for the mobile,
 * landline and VoIP ringtone clips. The unit strings are the same as those in
 * AudibleIndicatorsTrimmerConstants.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class AudioClipTrimmerConstants
{
    public const string AudioClipRingtoneUnit = "IndicatorGeneral";
    public const string AudioClipRingtoneSEUSUnit = "EndUserSettings";
    public const string AudioClipRingtoneMobileTrimmer = "AudioClipMobileBeepOnOff";
    public const string AudioClipRingtoneMobileDemoId = "MobileBeep";
    public const string AudioClipRingtoneLandlineTrimmer = "AudioClipLandlineBeepOnOff";
    public const string AudioClipRingtoneLandlineDemoId = "LandlineBeep";
    public const string AudioClipRingtoneVoIPTrimmer = "AudioClipVoIPBeepOnOff";
    public const string AudioClipRingtoneVoIPDemoId = "VoIPBeep";

    /// <summary>
    /// These are the same Enable and Disable strings that the audible indicator constants use.
    /// </summary>
    public const string TrueValue = "Enable";
    public const string FalseValue = "Disable";
}
