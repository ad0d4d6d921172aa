namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Watch;

/// <summary>
/// Keys for watch context data; each value maps to a fixed string.
/// </summary>
public enum WatchContext
{
    Intent,
    IntentType,
    IntentResponse,
    AppState
}
