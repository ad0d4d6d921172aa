/*
 * Maps each WatchContext to its camelCase string key, so IntentType becomes "intentType". An
 * undefined value throws ArgumentOutOfRangeException.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Watch;

public static class WatchContextExtension
{
    public static string ToContextKey(this WatchContext context)
    {
        return context switch
        {
            WatchContext.Intent => "intent",
            WatchContext.IntentType => "intentType",
            WatchContext.IntentResponse => "intentResponse",
            WatchContext.AppState => "appState",
            _ => throw new ArgumentOutOfRangeException(nameof(context), "Unknown context.")
        };
    }
}
