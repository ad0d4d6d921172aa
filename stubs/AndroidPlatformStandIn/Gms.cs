// Stand-in for the Android platform APIs: the Google Play services types (location settings, tasks) the app's Android classes call.
using System.Collections.Generic;

namespace Android.Gms.Tasks
{
    /// <summary>A Play services task: here one that has completed, with its failure if it failed.</summary>
    public class Task : Java.Lang.Object
    {
        private readonly Java.Lang.Exception _failure;

        internal Task(Java.Lang.Exception failure) => _failure = failure;

        public bool IsSuccessful => _failure == null;

        public Task AddOnFailureListener(IOnFailureListener listener)
        {
            if (_failure != null)
                listener.OnFailure(_failure);
            return this;
        }
    }

    public interface IOnFailureListener : Android.Runtime.IJavaObject
    {
        void OnFailure(Java.Lang.Exception e);
    }
}

namespace Android.Gms.Common.Apis
{
    public class ApiException : Java.Lang.Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }

    /// <summary>A failure the user can resolve in a system dialog (started on an activity for a result).</summary>
    public class ResolvableApiException : ApiException
    {
        public ResolvableApiException(string message) : base(message)
        {
        }

        public void StartResolutionForResult(Android.App.Activity activity, int requestCode)
        {
            lock (activity.ResolutionsStarted)
                activity.ResolutionsStarted.Add(requestCode);
        }
    }
}

namespace Android.Gms.Location
{
    public static class Priority
    {
        public const int PriorityHighAccuracy = 100;
    }

    public sealed class LocationRequest : Java.Lang.Object
    {
        private LocationRequest(int priority, long intervalMillis)
        {
            Priority = priority;
            IntervalMillis = intervalMillis;
        }

        public int Priority { get; }

        public long IntervalMillis { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly int _priority;
            private readonly long _intervalMillis;

            public Builder(int priority, long intervalMillis)
            {
                _priority = priority;
                _intervalMillis = intervalMillis;
            }

            public LocationRequest Build() => new(_priority, _intervalMillis);
        }
    }

    public sealed class LocationSettingsRequest : Java.Lang.Object
    {
        private LocationSettingsRequest(IReadOnlyList<LocationRequest> requests) => Requests = requests;

        public IReadOnlyList<LocationRequest> Requests { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly List<LocationRequest> _requests = new();

            public Builder AddLocationRequest(LocationRequest request)
            {
                _requests.Add(request);
                return this;
            }

            public LocationSettingsRequest Build() => new(_requests);
        }
    }

    public static class LocationServices
    {
        public static SettingsClient GetSettingsClient(Android.Content.Context context) => new(context);
    }

    /// <summary>Checks the phone's location settings: they satisfy a request when location is switched on.</summary>
    public sealed class SettingsClient : Java.Lang.Object
    {
        private readonly Android.Content.Context _context;

        internal SettingsClient(Android.Content.Context context) => _context = context;

        public Android.Gms.Tasks.Task CheckLocationSettings(LocationSettingsRequest request)
        {
            var locationManager = _context.GetSystemService(Android.Content.Context.LocationService) as Android.Locations.LocationManager;
            return new Android.Gms.Tasks.Task(locationManager?.IsLocationEnabled == true
                ? null
                : new Android.Gms.Common.Apis.ResolvableApiException("6: RESOLUTION_REQUIRED"));
        }
    }
}
