// Stand-in for the Android platform APIs: the Google Play services types (location settings, tasks and awaiting them) the app's Android classes call.
using System.Collections.Generic;

namespace Android.Gms.Tasks
{
    /// <summary>
    /// A Play services task: completed when created with its failure (or none), or pending until the work behind it
    /// completes it. Listeners added to a completed task are called at once, the others when it completes.
    /// </summary>
    public class Task : Java.Lang.Object
    {
        private readonly List<IOnSuccessListener> _successListeners = new();
        private readonly List<IOnFailureListener> _failureListeners = new();
        private bool _isComplete;
        private Java.Lang.Object _result;
        private Java.Lang.Exception _failure;

        internal Task(Java.Lang.Exception failure) => Complete(null, failure);

        /// <summary>A pending task.</summary>
        protected Task()
        {
        }

        public bool IsComplete
        {
            get { lock (_successListeners) return _isComplete; }
        }

        public bool IsSuccessful
        {
            get { lock (_successListeners) return _isComplete && _failure == null; }
        }

        public Java.Lang.Exception Exception
        {
            get { lock (_successListeners) return _failure; }
        }

        /// <summary>
        /// Result gives null while the task is pending or after it failed, whereas Play services
        /// throws in both cases.
        /// </summary>
        public Java.Lang.Object Result
        {
            get { lock (_successListeners) return _result; }
        }

        public Task AddOnFailureListener(IOnFailureListener listener)
        {
            lock (_successListeners)
            {
                if (!_isComplete)
                {
                    _failureListeners.Add(listener);
                    return this;
                }
            }

            if (_failure != null)
                listener.OnFailure(_failure);
            return this;
        }

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            lock (_successListeners)
            {
                if (!_isComplete)
                {
                    _successListeners.Add(listener);
                    return this;
                }
            }

            if (_failure == null)
                listener.OnSuccess(_result);
            return this;
        }

        protected bool RemoveListener(IOnSuccessListener listener)
        {
            lock (_successListeners)
                return _successListeners.Remove(listener);
        }

        protected bool RemoveListener(IOnFailureListener listener)
        {
            lock (_successListeners)
                return _failureListeners.Remove(listener);
        }

        /// <summary>Completes a pending task with its result or failure; false when it had completed already.</summary>
        protected bool Complete(Java.Lang.Object result, Java.Lang.Exception failure)
        {
            IOnSuccessListener[] successListeners;
            IOnFailureListener[] failureListeners;
            lock (_successListeners)
            {
                if (_isComplete)
                    return false;
                _isComplete = true;
                _result = result;
                _failure = failure;
                successListeners = _successListeners.ToArray();
                failureListeners = _failureListeners.ToArray();
                _successListeners.Clear();
                _failureListeners.Clear();
            }

            // Listeners run at once on whichever thread completes the task, whereas Play services
            // calls listeners added without an executor on the main thread.
            if (failure == null)
                foreach (var listener in successListeners)
                    listener.OnSuccess(result);
            else
                foreach (var listener in failureListeners)
                    listener.OnFailure(failure);
            return true;
        }
    }

    public interface IOnFailureListener : Android.Runtime.IJavaObject
    {
        void OnFailure(Java.Lang.Exception e);
    }

    public interface IOnSuccessListener : Android.Runtime.IJavaObject
    {
        void OnSuccess(Java.Lang.Object result);
    }
}

namespace Android.Gms.Extensions
{
    /// <summary>Awaiting a Play services task: its result once it completes, its failure thrown.</summary>
    public static class TasksExtensions
    {
        public static System.Runtime.CompilerServices.TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task)
        {
            var completion = new System.Threading.Tasks.TaskCompletionSource<Java.Lang.Object>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
            var listener = new Listener(completion);
            task.AddOnSuccessListener(listener);
            task.AddOnFailureListener(listener);
            return completion.Task.GetAwaiter();
        }

        private sealed class Listener(System.Threading.Tasks.TaskCompletionSource<Java.Lang.Object> completion)
            : Java.Lang.Object, Android.Gms.Tasks.IOnSuccessListener, Android.Gms.Tasks.IOnFailureListener
        {
            public void OnSuccess(Java.Lang.Object result) => completion.TrySetResult(result);

            public void OnFailure(Java.Lang.Exception e) => completion.TrySetException(e);
        }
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
            // Only the request code is recorded: no dialog is shown and no activity result ever
            // follows, unlike Play services, which opens the resolution dialog and later reports
            // its outcome to the activity.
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
            // The request's contents are ignored and the location switch alone decides the
            // outcome; on success the result is null rather than the settings response Play
            // services gives.
            return new Android.Gms.Tasks.Task(locationManager?.IsLocationEnabled == true
                ? null
                : new Android.Gms.Common.Apis.ResolvableApiException("6: RESOLUTION_REQUIRED"));
        }
    }
}
