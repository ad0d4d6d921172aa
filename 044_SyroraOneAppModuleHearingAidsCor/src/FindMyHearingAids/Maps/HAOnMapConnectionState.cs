/*
 * Lists the three connection states that a hearing aid can have on the map.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;

public enum HAOnMapConnectionState
{
    NotPaired,
    Disconnected,
    Connected
}
