/*
 * Builds altered copies of a HiDetails record with with-expressions, replacing only its connection
 * state or its map location.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;

public static class HiDetailsExtensions
{
    public static HiDetails CreateWithNewState(this HiDetails hiDetails, HAOnMapConnectionState newState)
    {
        return hiDetails with { State = newState };
    }

    public static HiDetails CreateWithNewPosition(this HiDetails hiDetails, double newLongitude, double newLatitude)
    {
        // Location takes latitude first, the reverse of this method's parameter order.
        return hiDetails with { Location = new Microsoft.Maui.Devices.Sensors.Location(newLatitude, newLongitude) };
    }
}
