/*
 * Defines the constant used as the low-battery threshold, set to 21.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;

public static class HearingAidsConstants
{
    public const int BatteryLowThreshold = 21;
}
