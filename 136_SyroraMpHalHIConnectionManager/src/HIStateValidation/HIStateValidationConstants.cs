/*
 * String constants for state validation: a medium name, an app-state command name and a fitting-id
 * key.
 */
namespace Syrora.MpHal.HIConnectionManager.HIStateValidation;

internal static class HIStateValidationConstants
{
	internal const string iOSMedium = "iOS";
	internal const string cmdDetectInfoAppState = "detect_info.get_app_state";
	internal const string hiidPackFittingId = "hiid_pack.application_staging_xble.FittingID";
}
