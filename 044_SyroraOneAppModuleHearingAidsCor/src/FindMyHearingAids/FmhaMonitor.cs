/*
 * Publishes a replayed stream of location details for each hearing-aid side. Each stream starts
 * with the last stored location, or a not-paired placeholder, and then follows session state.
 * While the side is connected, every user location is stored and emitted. On a change from
 * connected to disconnected, one current fix is saved. Otherwise the stored location is read
 * again. Start connects both streams and Stop disconnects them. The streams are built once in the
 * constructor, so subscribers attached before Start receive values once it runs.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;

public sealed class FmhaMonitor : IRunInForeground, IFmhaMonitor
{
    private readonly IFmhaLocalStorage _localStorage;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IAppLogger<FmhaMonitor> _logger;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IUserLocationProvider _locationProvider;
    private readonly ILocationTracker _locationTracker;
    private IDisposable? _leftHiStatusChangeConnection;
    private IDisposable? _rightHiStatusChangeConnection;

    /// <summary>
    /// Built once in the constructor and exposed directly as LeftHiStatusChange and
    /// RightHiStatusChange; the connection fields above hold the live subscription between Start
    /// and Stop.
    /// </summary>
    private readonly IConnectableObservable<HiDetails> _leftHiStatusChangeConnectable;
    private readonly IConnectableObservable<HiDetails> _rightHiStatusChangeConnectable;
    public FmhaMonitor(ISessionStateTracker sessionStateTracker,
        IUserLocationProvider locationProvider,
        IFmhaLocalStorage localStorage,
        IDateTimeProvider dateTimeProvider,
        IAppLogger<FmhaMonitor> logger,
        ILocationTracker locationTracker)
    {
        _sessionStateTracker = sessionStateTracker;
        _locationProvider = locationProvider;
        _localStorage = localStorage;
        _dateTimeProvider = dateTimeProvider;
        _logger = logger;
        _locationTracker = locationTracker;

        _leftHiStatusChangeConnectable = GetLocationDetailsObservable(Side.Left);
        _rightHiStatusChangeConnectable = GetLocationDetailsObservable(Side.Right);
    }

    public IObservable<HiDetails> LeftHiStatusChange => _leftHiStatusChangeConnectable;
    public IObservable<HiDetails> RightHiStatusChange => _rightHiStatusChangeConnectable;
    public bool ShouldStartOnAppLaunch => true;

    public void Start()
    {
        // The ??= keeps repeated Start calls from opening a second upstream subscription while one
        // is already live.
        _leftHiStatusChangeConnection ??= _leftHiStatusChangeConnectable.Connect();
        _rightHiStatusChangeConnection ??= _rightHiStatusChangeConnectable.Connect();
    }

    public void Stop()
    {
        // Disposing a connection ends its upstream session and location subscriptions, and
        // resetting the field to null lets a later Start connect again.
        _leftHiStatusChangeConnection?.Dispose();
        _leftHiStatusChangeConnection = null;
        _rightHiStatusChangeConnection?.Dispose();
        _rightHiStatusChangeConnection = null;
    }

    private IConnectableObservable<HiDetails> GetLocationDetailsObservable(Side side)
    {
        // Concat subscribes to session tracking only after the initial read completes, so the
        // stored value comes first; Replay(1) gives late subscribers the most recent details.
        return GetInitialLocation(side)
            .Concat(TrackLocation(side))
            .Replay(1);
    }

    private IObservable<HiDetails> GetInitialLocation(Side side)
    {
        // FromAsync runs the read when the stream is connected, not when it is built. With no
        // stored record, the result is NotPaired at latitude 0, longitude 0 with
        // DateTime.MinValue; a stored record is shown as Disconnected.
        return Observable
            .FromAsync(() => GetLastStoredLocation(side))
            .Select(data => data != null
                ? ToHiDetails(data.Value, side, HAOnMapConnectionState.Disconnected)
                : ToHiDetails((new Microsoft.Maui.Devices.Sensors.Location(0d, 0d),DateTime.MinValue), side, HAOnMapConnectionState.NotPaired));
    }

    private IObservable<HiDetails> TrackLocation(Side side)
    {
        // DistinctUntilChanged drops session updates that map to the same state, so only
        // transitions start a new tracker. PairWithPrevious supplies the prior state, which is
        // passed as the old value. Switch disposes the previous inner stream, so for example a
        // change from Connected to Disconnected ends TrackAndSaveLocation and starts the one-shot
        // save.
        return _sessionStateTracker
            .Select(sessionState => ToConnectionState(sessionState.GetStatusForSide(side)))
            .DistinctUntilChanged()
            .PairWithPrevious()
            .Select(tuple =>
                GetNewLocationTracker(tuple.Item2, tuple.Item1, side))
            .Switch();
    }

    private IObservable<HiDetails> GetNewLocationTracker(HAOnMapConnectionState newConnectionState,
        HAOnMapConnectionState? oldConnectionState, Side side)
    {
        _logger.Debug("Side: {Side} Changing location tracking strategy. Connection changed from {OldConnectionState} to {NewConnectionState}", side, oldConnectionState,  newConnectionState);
        // Connected streams live locations. Disconnected saves a fresh fix only when the previous
        // state was Connected; otherwise, as for NotPaired, it reads the stored location. For
        // example, a change from NotPaired to Disconnected shows the stored value without querying
        // the device position.
        var data = newConnectionState switch
        {
            HAOnMapConnectionState.Connected => 
                TrackAndSaveLocation(side),
            HAOnMapConnectionState.Disconnected => oldConnectionState == HAOnMapConnectionState.Connected
                ? Observable.FromAsync(() => SaveCurrentLocationAsync(side))
                    .WithValue()
                : Observable.FromAsync(() => GetLastStoredLocation(side))
                    .WithValue(),
            _ => Observable.FromAsync(() => GetLastStoredLocation(side))
                 .WithValue()
        };

        return data
            .Select(data => ToHiDetails(data, side, newConnectionState));
    }

    private IObservable<(Microsoft.Maui.Devices.Sensors.Location location, DateTime timestamp)> TrackAndSaveLocation(Side side)
    {
        // Each user location is written before it is emitted, and the emitted timestamp is the one
        // StoreLocation stamped.
        return _locationProvider.UserLocation
            .SelectAsync(async location =>
            {
                var userLocation =  location;
                var timestamp = await _localStorage.StoreLocation(side, location);
                return new ValueTuple<Microsoft.Maui.Devices.Sensors.Location, DateTime>(userLocation, timestamp);
            });
    }

    private async Task<(Microsoft.Maui.Devices.Sensors.Location location, DateTime timestamp)?> GetLastStoredLocation(Side side)
    {
        var data = await _localStorage.GetStoredLocation(side);
        return data == null ? null : new ValueTuple<Microsoft.Maui.Devices.Sensors.Location, DateTime>(data.GeoLocation,data.Timestamp);
    }
    /// <summary>
    /// If the tracker yields no location or throws, the last stored location is returned instead,
    /// so a failed position lookup falls back to the stored value.
    /// </summary>
    private async Task<(Microsoft.Maui.Devices.Sensors.Location location, DateTime timestamp)?> SaveCurrentLocationAsync(Side side)
    {
        try
        {
            var geolocation = await _locationTracker.GetCurrentLocation();
            if (geolocation == null)
            {
                return await GetLastStoredLocation(side);
            }

            await _localStorage.StoreLocation(side, geolocation);
            return (geolocation, _dateTimeProvider.GetCurrent());
        }
        catch
        {
            return await GetLastStoredLocation(side);
        }
    }

    private static HAOnMapConnectionState ToConnectionState(ConnectionStatus? status)
    {
        // No status for the side means NotPaired; only ConnectedStatus counts as Connected, and
        // every other status maps to Disconnected.
        return status switch
        {
            null => HAOnMapConnectionState.NotPaired,
            ConnectedStatus => HAOnMapConnectionState.Connected,
            _ => HAOnMapConnectionState.Disconnected
        };
    }

    private static HiDetails ToHiDetails((Microsoft.Maui.Devices.Sensors.Location location, DateTime timestamp) data, Side side, HAOnMapConnectionState connectionState)
    {
        // Only longitude, latitude and timestamp are carried into HiDetails; accuracy and the
        // other Location fields are dropped.
        return new HiDetails(side, connectionState, data.location.Longitude, data.location.Latitude, data.timestamp);
    }
}
