/*
 * Distinguishes two sources for the unpaired hearing-aids case: hearing aid details and battery
 * notification settings.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids;

public enum UnpairedHearingAidsSource
{
    HearingAidsDetails,
    BatteryNotificationSettings
}
