/*
 * Tracks device location on Android through the fused location provider and publishes each fix on
 * a replaying stream that subscribers observe. StartLocationListening first requests a one-off
 * high-accuracy fix and then registers this object for periodic updates. Fixes from both paths go
 * through OnLocationResult or ReadCurrentLocation into the same subject. StopLocationListening
 * unregisters this callback. Every client use is guarded, so with no current activity at
 * construction the listener does nothing and reports no locations.
 */
using Android.Gms.Location;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Location
{
    internal sealed class AndroidLocationListener : LocationCallback, IAndroidLocationListener, IObservable<global::Android.Locations.Location>
    {
        /// <summary>
        /// The update interval is 60 seconds, and updates may arrive between 15 seconds and 2
        /// minutes apart.
        /// </summary>
        private const long RequestIntervalMs = 60000;
        private const long RequestIntervalMinMs = 15000;
        private const long RequestIntervalMaxMs = 120000;
        /// <summary>
        /// A cached fix older than 15 seconds is not delivered as an update.
        /// </summary>
        private const long MaxUpdateAgeMs = 15000;
        private const int LocationGranularity = 2;
        
        private readonly Lazy<IFusedLocationProviderClient> _locationClient;
        private readonly ReplaySubject<global::Android.Locations.Location> _locationStream;
        private readonly IAppLogger<AndroidLocationListener> _logger;
        
        public AndroidLocationListener(IAppLogger<AndroidLocationListener> logger)
        {
            _logger = logger;
            // The client can be resolved only from an activity; without one, the Lazy yields null
            // and every later call checks for that.
            _locationClient = Platform.CurrentActivity is not null ?
                new Lazy<IFusedLocationProviderClient>(LocationServices.GetFusedLocationProviderClient(Platform.CurrentActivity)) :
                new Lazy<IFusedLocationProviderClient>(() => null!);
            // The ReplaySubject keeps every fix ever pushed, so a late subscriber receives the
            // full history before any live updates.
            _locationStream = new ReplaySubject<global::Android.Locations.Location>();
        }

        public void StartLocationListening()
        {
            // The one-off read is not awaited, so periodic tracking is registered without waiting
            // for the first fix.
            _ = ReadCurrentLocation();
            StartLocationTracking();
        }

        public async Task<global::Android.Locations.Location?> ReadCurrentLocation()
        {
            try
            {
                // This is a single high-accuracy request, separate from the periodic request built
                // in StartLocationTracking.
                var currentLocationRequest = new CurrentLocationRequest.Builder()
                    .SetPriority(Priority.PriorityHighAccuracy)
                    .Build();

                var cancellationToken = new global::Android.Gms.Tasks.CancellationTokenSource().Token;
                if (_locationClient.Value is not null)
                {
                    var location = await _locationClient.Value.GetCurrentLocation(currentLocationRequest,
                        cancellationToken).AsAsync<global::Android.Locations.Location?>().ConfigureAwait(false);
                    _logger.Debug("Read user location. Lat: {location_Latitude} Lon: {location_Longitude}", 
                        location.Latitude, location.Longitude);
                    
                    // The fix is published to subscribers as well as returned to the caller.
                    _locationStream.OnNext(location);
                    return location;
                }
            }
            catch
            {
                // Any failure is logged at debug level and yields null instead of throwing.
                _logger.Debug("Could not read user location");
            }

            return null;
        }

        public void StopLocationListening()
        {
            // The callback instance passed here must be the same one registered in
            // StartLocationTracking, since this object is its own callback.
            _locationClient.Value?.RemoveLocationUpdatesAsync(this);
        }

        public override void OnLocationResult(LocationResult result)
        {
            base.OnLocationResult(result);

            // A result with no last location is ignored, so subscribers never receive null.
            if (result.LastLocation != null)
            {
                _locationStream.OnNext(result.LastLocation);
            }
        }

        public IDisposable Subscribe(IObserver<global::Android.Locations.Location> observer)
        {
            return _locationStream.Subscribe(observer);
        }

        private void StartLocationTracking()
        {
            var request = new LocationRequest.Builder(RequestIntervalMs)
                .SetPriority(Priority.PriorityHighAccuracy)
                .SetGranularity(LocationGranularity)
                .SetIntervalMillis(RequestIntervalMs)
                .SetMinUpdateIntervalMillis(RequestIntervalMinMs)
                .SetMaxUpdateDelayMillis(RequestIntervalMaxMs)
                .SetMaxUpdateAgeMillis(MaxUpdateAgeMs)
                .SetWaitForAccurateLocation(false)
                .Build();

            // FromAsync wraps the registration task so that success is logged and failure goes to
            // the error handler. A null client falls back to a completed task, which still logs
            // success. Updates are delivered on the main looper.
            Observable.FromAsync(() =>
                    _locationClient.Value?.RequestLocationUpdatesAsync(request, this, global::Android.OS.Looper.MainLooper)
                    ?? Task.CompletedTask)
                .Do(_ => _logger.Debug("Subscribed to Android location updates"))
                .Subscribe(_ => { }, _ => _logger.Debug("Could not subscribe to Android location updates"));
        }
    }
}
