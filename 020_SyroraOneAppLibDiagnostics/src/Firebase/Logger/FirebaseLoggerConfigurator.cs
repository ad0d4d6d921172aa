/*
 * Turns Firebase Analytics and Crashlytics collection on or off together from one flag;
 * Crashlytics needs a Java Boolean, so the flag is converted with ValueOf.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Logger;
using Firebase.Analytics;
using Firebase.Crashlytics;

namespace Syrora.OneApp.Lib.Diagnostics.Firebase.Logger;

public sealed class FirebaseLoggerConfigurator : IFirebaseLoggerConfigurator
{
    public void SetAnalyticsStatus(bool enableFirebaseAnalytics)
    {
        FirebaseAnalytics.GetInstance(global::Android.App.Application.Context).SetAnalyticsCollectionEnabled(enableFirebaseAnalytics);
        FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(global::Java.Lang.Boolean.ValueOf(enableFirebaseAnalytics));
    }
}
