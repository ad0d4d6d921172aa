/*
 * Exposes the user's location both as a stream and as a last known value; both may be null.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;

public interface IUserLocationProvider
{
    IObservable<Microsoft.Maui.Devices.Sensors.Location?> UserLocation { get; }

    Microsoft.Maui.Devices.Sensors.Location? LastKnownLocation { get;  }
}
