namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

/// <summary>
/// ColdRun means the link started the app; HotRun means it was already running.
/// </summary>
public enum DeepLinkExecutionType
{
    ColdRun,
    HotRun
}
