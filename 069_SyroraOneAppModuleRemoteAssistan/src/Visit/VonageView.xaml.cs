/*
 * Declares an abstract MAUI view base and two sealed views, a publisher and a subscriber, that
 * hold no drawing logic of their own. Their bindable properties are declared through attributes.
 * When disposed, each view disconnects its current handler, which detaches the platform view
 * behind it.
 */
using System;
using Bindables.Maui;
using CommunityToolkit.Maui.Core;
// using CommunityToolkit.Maui.Core.Primitives; (unresolvable, unused)
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit;

// View isn't Disposable, but SubscriberView and PublisherView are. 
#pragma warning disable CA1001
public abstract class VonageView : View
#pragma warning restore CA1001
{
    /// <summary>
    /// Protected, so only derived views can be built; the base adds no state.
    /// </summary>
    protected VonageView()
    {
    }
}

// PublisherView is Disposable.
// ReSharper disable once PartialTypeWithSinglePart
#pragma warning disable CA1001
public sealed partial class VonagePublisherView : VonageView, IDisposable
#pragma warning restore CA1001
{
    /// <summary>
    /// OneWayToSource: the view reports to the bound source whether its video is running, and the
    /// source never writes back.
    /// </summary>
    [BindableProperty(typeof(bool), BindingMode = BindingMode.OneWayToSource)]
    public static readonly BindableProperty IsVideoViewRunningProperty;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // With no handler attached, nothing is disconnected; with disposing false, nothing
        // happens.
        if (disposing) Handler?.DisconnectHandler();
    }
}

// SubscriberView is Disposable.
// ReSharper disable once PartialTypeWithSinglePart
#pragma warning disable CA1001
public sealed partial class VonageSubscriberView : VonageView, IDisposable
#pragma warning restore CA1001
{
    [BindableProperty(typeof(string))]
    public static readonly BindableProperty StreamIdProperty;

    [BindableProperty(typeof(bool), BindingMode = BindingMode.OneWayToSource)]
    public static readonly BindableProperty IsVideoViewRunningProperty;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (disposing) Handler?.DisconnectHandler();
    }
}
