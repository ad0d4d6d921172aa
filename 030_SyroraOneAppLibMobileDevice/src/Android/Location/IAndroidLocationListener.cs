/*
 * An observable stream of Android locations with start and stop control and a one-off
 * current-location read.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Location;

public interface IAndroidLocationListener : IObservable<global::Android.Locations.Location>
{
    void StartLocationListening();

    void StopLocationListening();

    Task<global::Android.Locations.Location> ReadCurrentLocation();
}
