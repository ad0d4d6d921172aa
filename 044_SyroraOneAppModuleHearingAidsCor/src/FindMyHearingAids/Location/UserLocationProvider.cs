/*
 * Builds one shared stream of the user's location that follows permission changes and keeps the
 * latest value.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Microsoft.Maui.Devices.Sensors;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;

using Location = Microsoft.Maui.Devices.Sensors.Location;

public class UserLocationProvider : IUserLocationProvider
{
    public UserLocationProvider(ILocationInfo locationInfo, ILocationTracker locationTracker) =>
        UserLocation = locationInfo.PermissionGranted
            .DistinctUntilChanged()
            .SwitchStream(granted => granted, locationTracker)
            .Do(location => LastKnownLocation = location)
            .Publish()
            .RefCount();

    public IObservable<Location> UserLocation { get; }
    public Location LastKnownLocation { get; private set; }
}
