/*
 * Forwards each call with its arguments unchanged to the shared FirebaseCrashlytics instance,
 * without validation or any state of its own, so behaviour and failures are those of Crashlytics
 * itself.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Crashlytics;
using Firebase.Crashlytics;

namespace Syrora.OneApp.Lib.Diagnostics.Firebase.Crashlytics;

public sealed class CrashlyticsWrapper : ICrashlyticsWrapper
{
    public bool DidCrashOnPreviousExecution()
    {
        return FirebaseCrashlytics.Instance.DidCrashOnPreviousExecution();
    }

    public void SetUserId(string userId)
    {
        FirebaseCrashlytics.Instance.SetUserId(userId);
    }

    public void SetCustomValue(string key, string value)
    {
        FirebaseCrashlytics.Instance.SetCustomKey(key, value);
    }
}
