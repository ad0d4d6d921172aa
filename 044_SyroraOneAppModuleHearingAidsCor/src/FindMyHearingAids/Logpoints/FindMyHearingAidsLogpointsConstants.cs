/*
 * Holds the operation name string used by the find-my-hearing-aids open logpoint.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Logpoints;

public static class FindMyHearingAidsLogpointsConstants
{
    public const string OperationName = "UX.FindMyHearingAids.Open";
}
