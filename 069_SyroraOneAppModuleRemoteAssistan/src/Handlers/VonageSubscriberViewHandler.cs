/*
 * Hosts one remote subscriber's native Android video view inside a ConstraintLayout for the MAUI
 * VonageSubscriberView. Connecting subscribes to SubscriberUpdated on the main-thread scheduler,
 * and each update clears the layout. Updates are kept only when the service is the Android
 * platform service. The handler then picks the subscriber whose stream id equals
 * VirtualView.StreamId and logs whether it was found. IsVideoViewRunning is set from whether a
 * view exists, and the view is moved from any old parent into the layout. Disconnecting disposes
 * the subscription.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Syrora.OneApp.Module.RemoteAssistance.Android;
using Syrora.OneApp.Module.RemoteAssistance.UI.Visit;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Handlers;

public class VonageSubscriberViewHandler : ViewHandler<VonageSubscriberView, ConstraintLayout>
{
    private readonly IVonageService _vonageService;
    private readonly IAppLogger<VonageSubscriberViewHandler> _logger;
    private IDisposable? _subscription;

    public VonageSubscriberViewHandler()
        : this(
            AppExtension.ResolveService<IVonageService>(Application.Current),
            AppExtension.ResolveService<IAppLogger<VonageSubscriberViewHandler>>(Application.Current))
    {
    }

    private VonageSubscriberViewHandler(IVonageService vonageService, IAppLogger<VonageSubscriberViewHandler> logger)
        : base(PropertyMapper)
    {
        _vonageService = vonageService;
        _logger = logger;
    }

    protected override ConstraintLayout CreatePlatformView()
    {
        if (MauiContext?.Context == null)
        {
            throw new InvalidCastException("Context can not be null in this step of application.");
        }

        return new ConstraintLayout(MauiContext.Context);
    }

    protected override void ConnectHandler(ConstraintLayout platformView)
    {
        base.ConnectHandler(platformView);

        // Clearing happens before OfType, so any update empties the layout even when the service
        // is not PlatformVonageService.
        _subscription = _vonageService.SubscriberUpdated.ObserveOn(RxApp.MainThreadScheduler).Do(_ => PlatformView.RemoveAllViews()).Select(_ => _vonageService).OfType<PlatformVonageService>().Select(vonageService =>
            {
                // Takes the first subscriber whose stream matches: with StreamId "a" and
                // subscriber streams "b" then "a", the second subscriber's view is used. A
                // subscriber with a null Stream never matches, and no match yields null.
                var view = vonageService.Subscribers.FirstOrDefault(x => x.Stream?.StreamId == VirtualView.StreamId)?.View;

                _logger?.Debug(view != null ? $"Subscriber view for stream {VirtualView.StreamId} found" : $"Subscriber view for stream {VirtualView.StreamId} not found",
                    nameof(ConnectHandler));

                return view;
            }).Do(view =>
            {
                // A missing subscriber view sets IsVideoViewRunning to false.
                VirtualView.IsVideoViewRunning = view != null;
            })
            .WithValue()
            .Subscribe(view =>
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
                // Added only after the view is removed from its old parent, because Android throws
                // when a view already has a parent.
                PlatformView.AddView(view);
            });
    }

    protected override void DisconnectHandler(ConstraintLayout platformView)
    {
        _subscription?.Dispose();
        base.DisconnectHandler(platformView);
    }

    private static readonly IPropertyMapper<VonageSubscriberView, VonageSubscriberViewHandler> PropertyMapper = new PropertyMapper<VonageSubscriberView, VonageSubscriberViewHandler>(ViewMapper);
}
