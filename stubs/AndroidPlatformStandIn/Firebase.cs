// Stand-in for the Android platform APIs: the Firebase SDK (Crashlytics, Analytics) the app's Android classes call; no
// reporting service here: the switches and values set are kept, this install never crashed before.
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace Firebase.Crashlytics
{
    public sealed class FirebaseCrashlytics : Java.Lang.Object
    {
        public static FirebaseCrashlytics Instance { get; } = new();

        public bool CollectionEnabled { get; private set; }

        public string UserId { get; private set; }

        public ConcurrentDictionary<string, string> CustomKeys { get; } = new();

        public bool DidCrashOnPreviousExecution() => false;

        public void SetUserId(string userId) => UserId = userId;

        public void SetCustomKey(string key, string value) => CustomKeys[key] = value;

        public void SetCrashlyticsCollectionEnabled(Java.Lang.Boolean enabled) => CollectionEnabled = enabled?.BooleanValue() ?? false;
    }
}

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly ConditionalWeakTable<Android.Content.Context, FirebaseAnalytics> Instances = new();

        public bool CollectionEnabled { get; private set; }

        public static FirebaseAnalytics GetInstance(Android.Content.Context context) => Instances.GetValue(context, _ => new FirebaseAnalytics());

        public void SetAnalyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;
    }
}
