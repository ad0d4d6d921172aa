#if ANDROID
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Android.Views;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Page;


/// <summary>
/// Custom page handler for ContentPage
/// The purpose of this handler is to notify the startup measurement wrapper that the page has been attached to window.
/// The startup measurement is a bit inaccurate if this is not done
/// </summary>
public sealed class ContentPageHandler : PageHandler
{
    protected override void ConnectHandler(ContentViewGroup platformView)
    {
        platformView.ViewAttachedToWindow += OnPlatformViewAttachedToWindow;

        base.ConnectHandler(platformView);
    }

    protected override void DisconnectHandler(ContentViewGroup platformView)
    {
        platformView.ViewAttachedToWindow -= OnPlatformViewAttachedToWindow;

        base.DisconnectHandler(platformView);
    }

    void OnPlatformViewAttachedToWindow(object sender,View.ViewAttachedToWindowEventArgs args)
    {
        StartupMeasurementWrapper.RegisterDisplayedScreen?.Invoke();
    }
}
#endif
