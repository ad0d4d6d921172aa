/*
 * Exposes Android location updates as an observable of MAUI locations, along with a one-off read
 * of the current location. The stream is shared: the first subscriber subscribes to the listener
 * and starts listening, and later subscribers join the same updates. When the last subscriber
 * leaves, listening stops and the inner subscription is disposed; a new subscriber after that
 * starts listening again. Consecutive duplicate locations from the listener are dropped, and each
 * emitted location is logged at debug level.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Location;

using Microsoft.Maui.Devices.Sensors;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AndroidLocation = global::Android.Locations.Location;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;

public class LocationTrackerAndroid : ILocationTracker
{
    private readonly IObservable<Microsoft.Maui.Devices.Sensors.Location> _locationStream;
    private readonly IAndroidLocationListener _androidLocationListener;

    public LocationTrackerAndroid(IAndroidLocationListener androidLocationListener, IAppLogger<LocationTrackerAndroid> logger)
    {
        _androidLocationListener = androidLocationListener;
        // The stream is built once here, but nothing runs until the first subscription.
        _locationStream = CreateLocationStream(logger);
    }

    public IDisposable Subscribe(IObserver<Microsoft.Maui.Devices.Sensors.Location> observer)
    {
        return _locationStream.Subscribe(observer);
    }

    public async Task<Microsoft.Maui.Devices.Sensors.Location?> GetCurrentLocation()
    {
        // A null location from the listener becomes a null result rather than an exception.
        AndroidLocation? androidLocation = await _androidLocationListener.ReadCurrentLocation();
        return androidLocation != null ? CreateMauiLocation(androidLocation) : null;
    }

    private IObservable<Microsoft.Maui.Devices.Sensors.Location> CreateLocationStream(IAppLogger<LocationTrackerAndroid> logger)
    {
        return Observable
            .Create<Microsoft.Maui.Devices.Sensors.Location>(observer =>
            {
                // Duplicates are detected on the Android objects, before they are converted.
                IDisposable subscription = _androidLocationListener
                    .DistinctUntilChanged()
                    .Select(CreateMauiLocation)
                    .Do(location => logger.Debug($"New location lat:{location.Latitude} lon: {location.Longitude}", nameof(CreateLocationStream)))
                    .Subscribe(observer);

                // Listening starts only after the chain is subscribed, so an update produced right
                // after the start already has an observer.
                _androidLocationListener.StartLocationListening();
                // On teardown, listening is stopped before the inner subscription is disposed.
                return Disposable.Create(() =>
                {
                    _androidLocationListener.StopLocationListening();
                    logger.Debug("Stopped location listening", nameof(CreateLocationStream));
                    subscription.Dispose();
                });
            })
            .Publish()
            .RefCount();
    }

    /// <summary>
    /// Accuracy, vertical accuracy and speed become null when the Android location lacks them.
    /// Course is always copied from Bearing, even when the location carries no bearing.
    /// </summary>
    private static Microsoft.Maui.Devices.Sensors.Location CreateMauiLocation(global::Android.Locations.Location androidLocation)
    {
        var mauiLocation = new Microsoft.Maui.Devices.Sensors.Location(androidLocation.Latitude, androidLocation.Longitude)
        {
            Accuracy = androidLocation.HasAccuracy ? androidLocation.Accuracy : null,
            VerticalAccuracy = androidLocation.HasVerticalAccuracy ? androidLocation.VerticalAccuracyMeters : null,
            Course = androidLocation.Bearing,
            Speed = androidLocation.HasSpeed ? androidLocation.Speed : null,
        };

        // Note
        // in future releases of Android some of these properties could be obsolete:
        // https://developer.android.com/reference/android/location/Location#getSpeedAccuracyMetersPerSecond()
        // https://developer.android.com/reference/android/location/Location#getBearingAccuracyDegrees()
        // https://developer.android.com/reference/android/location/Location#getVerticalAccuracyMeters()
        return mauiLocation;
    }
}
