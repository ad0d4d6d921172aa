/*
 * Hosts the Vonage publisher's native Android video view inside a ConstraintLayout for the MAUI
 * VonagePublisherView. Connecting subscribes to PublisherUpdated on the main-thread scheduler, and
 * every update first clears the layout. When the service is the Android platform service, its
 * PublisherKit view is read and VirtualView.IsVideoViewRunning records whether one exists. The
 * view is then taken out of any previous parent and added to the layout. Disconnecting disposes
 * the subscription, so updates stop reaching a detached layout.
 */
using System;
using System.Reactive.Linq;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Syrora.OneApp.Module.RemoteAssistance.UI.Visit;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Handlers;

public class VonagePublisherViewHandler : ViewHandler<VonagePublisherView, ConstraintLayout>
{
    private readonly IVonageService _vonageService;
    private readonly IAppLogger<VonagePublisherViewHandler> _logger;
    private IDisposable? _subscription;

    /// <summary>
    /// Resolves the Vonage service and logger from the current application's services.
    /// </summary>
    public VonagePublisherViewHandler()
        : this(
            AppExtension.ResolveService<IVonageService>(Application.Current),
            AppExtension.ResolveService<IAppLogger<VonagePublisherViewHandler>>(Application.Current))
    {
    }

    private VonagePublisherViewHandler(IVonageService vonageService, IAppLogger<VonagePublisherViewHandler> logger)
        : base(PropertyMapper)
    {
        _vonageService = vonageService;
        _logger = logger;
    }

    protected override ConstraintLayout CreatePlatformView()
    {
        if (MauiContext?.Context == null)
        {
            // A native layout cannot be built without an Android context.
            throw new InvalidCastException("Context can not be null in this step of application.");
        }

        return new ConstraintLayout(MauiContext.Context);
    }

    protected override void ConnectHandler(ConstraintLayout platformView)
    {
        base.ConnectHandler(platformView);

        // RemoveAllViews runs before the Where filter, so an update clears the layout even when
        // the service is not the Android platform service.
        _subscription = _vonageService.PublisherUpdated.ObserveOn(RxApp.MainThreadScheduler).Do(_ => PlatformView.RemoveAllViews()).Where(_ => _vonageService is Android.PlatformVonageService).Select(_ =>
            {
                var androidVonageService = _vonageService as Android.PlatformVonageService;

                return androidVonageService?.PublisherKit?.View;
            }).Do(value =>
            {
                // A null view sets IsVideoViewRunning to false.
                VirtualView.IsVideoViewRunning = value != null;
            }).WithValue().Do(publisherView =>
            {
                // An Android view can have only one parent, and AddView throws if it is still
                // attached elsewhere, so it is detached first.
                var viewGroup = publisherView.Parent as ViewGroup;
                viewGroup?.RemoveView(publisherView);
            }).Subscribe(PlatformView.AddView!);
    }

    protected override void DisconnectHandler(ConstraintLayout platformView)
    {
        _subscription?.Dispose();
        base.DisconnectHandler(platformView);
    }

    /// <summary>
    /// Built from the base ViewMapper, so no properties beyond the standard view ones are mapped.
    /// </summary>
    private static readonly IPropertyMapper<VonagePublisherView, VonagePublisherViewHandler> PropertyMapper = new PropertyMapper<VonagePublisherView, VonagePublisherViewHandler>(ViewMapper);
}
