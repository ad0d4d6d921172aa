/*
 * Wraps the Crashlytics calls the app makes: previous-crash check, user id and custom key-value
 * pairs.
 */
namespace Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Crashlytics;

public interface ICrashlyticsWrapper
{
    bool DidCrashOnPreviousExecution();

    void SetUserId(string userId);

    void SetCustomValue(string key, string value);
}
