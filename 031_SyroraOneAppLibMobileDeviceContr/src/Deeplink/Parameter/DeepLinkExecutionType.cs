namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

/// <summary>
/// ColdRun means the link started the app; HotRun means it was already running; OpenApp means the
/// link only opens the app.
/// </summary>
public enum DeepLinkExecutionType
{
    ColdRun,
    HotRun,
    OpenApp
}
