using Microsoft.Maui;

namespace OneApp.Start;

/// <summary>
/// The application's handler as the platform sets it (Android: MauiApplication's ApplicationHandler): it carries the
/// app's MAUI context, through which the app reaches its container (Application.Handler.MauiContext.Services).
/// No platform view: there is no screen.
/// </summary>
internal sealed class HostApplicationHandler(IMauiContext mauiContext) : IElementHandler
{
    public IMauiContext MauiContext { get; private set; } = mauiContext;

    public object PlatformView => null;

    public IElement VirtualView { get; private set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

    public void SetVirtualView(IElement view) => VirtualView = view;

    public void UpdateValue(string property)
    {
    }

    public void Invoke(string command, object args = null)
    {
    }

    public void DisconnectHandler() => VirtualView = null;
}
