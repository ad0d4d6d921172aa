/*
 * Picks the map's starting point: the left device's stored location, else the right device's, else
 * the user's last known location.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.Devices.Sensors;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;

using Location = Microsoft.Maui.Devices.Sensors.Location;

public sealed class MapInitialPositionProvider : IMapInitialPositionProvider
{
    private IFmhaLocalStorage _fmhaLocalStorage;
    private IUserLocationProvider _locationProvider;

    public MapInitialPositionProvider(IFmhaLocalStorage fmhaLocalStorage, IUserLocationProvider locationProvider)
    {
        _fmhaLocalStorage = fmhaLocalStorage;
        _locationProvider = locationProvider;
    }

    public async Task<Location> GetInitialPosition()
    {
        var locationOfLeftDevice = await _fmhaLocalStorage.GetStoredLocation(Side.Left);
        if (locationOfLeftDevice != null)
            return locationOfLeftDevice.GeoLocation;

        var locationOfRightDevice = await _fmhaLocalStorage.GetStoredLocation(Side.Right);
        if (locationOfRightDevice != null)
            return locationOfRightDevice.GeoLocation;

        // Neither side has a stored location; in UserLocationProvider this value stays null until
        // the location stream has produced one.
        return _locationProvider.LastKnownLocation;
    }
}
