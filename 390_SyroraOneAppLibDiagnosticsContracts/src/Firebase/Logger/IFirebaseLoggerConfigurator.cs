/*
 * Turns Firebase Analytics on or off with one boolean flag.
 */
namespace Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Logger;

public interface IFirebaseLoggerConfigurator
{
    void SetAnalyticsStatus(bool enableFirebaseAnalytics);
}
