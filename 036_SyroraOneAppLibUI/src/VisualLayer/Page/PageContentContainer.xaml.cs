/*
 * Wraps page content in a rounded, stroked container that switches between a scrolling layout with
 * a fading bottom shadow and a plain layout. Attribute-generated bindable properties drive the
 * corner radius and scroll mode through their change callbacks. Scroll view property changes
 * recompute how much content lies below the viewport and fade the shadow in or out. The
 * constructor resolves the device-info service before building the visual tree, and the load
 * handler uses it on Android.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Microsoft.Maui.Controls.Shapes;
using Splat;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Page;

[ContentProperty("EmbeddedContent")]
public sealed partial class PageContentContainer
{
    /// <summary>
    /// Fade length in milliseconds for a full 0-to-1 opacity change; partial changes get a
    /// proportional share.
    /// </summary>
    private const uint ShadowAnimationLength = 250;
    private readonly IDeviceInfo _deviceInfo;

    [BindableProperty(typeof(CornerRadius), OnPropertyChanged = nameof(OnCornerRadiusChange))]
    public static readonly BindableProperty FrameRadiusProperty;

    [BindableProperty(typeof(Thickness))]
    public static readonly BindableProperty FramedContentMarginProperty;

    [BindableProperty(typeof(Thickness))]
    public static readonly BindableProperty ScrolledContentMarginProperty;

    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultHasScroll), OnPropertyChanged = nameof(OnHasScrollPropertyChanged))]
    public static readonly BindableProperty HasScrollProperty;

    private static bool DefaultHasScroll = true;

    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultIsScrollEnabled))]
    public static readonly BindableProperty IsScrollEnabledProperty;

    private static bool DefaultIsScrollEnabled = true;

    [BindableProperty(typeof(View))]
    public static readonly BindableProperty EmbeddedContentProperty;

    [BindableProperty(typeof(string))]
    public static readonly BindableProperty TitleProperty;

    /// <summary>
    /// XAML uses this parameterless constructor, which resolves IDeviceInfo from the Splat locator.
    /// </summary>
    public PageContentContainer() : this(Locator.Current.GetService<IDeviceInfo>()) { }

    private PageContentContainer(IDeviceInfo deviceInfo)
    {
        _deviceInfo = deviceInfo;
        InitializeComponent();
        // Must follow InitializeComponent, because setting FrameRadius runs OnCornerRadiusChange,
        // which dereferences ContentContainer.
        FrameRadius = Microsoft.Maui.Controls.Application.Current!.GetResource<CornerRadius>("CornerRadius_ContentArea");
    }

    private static void OnCornerRadiusChange(BindableObject bindable, object oldValue, object newValue)
    {
        // Values that are not a CornerRadius leave the previous stroke shape in place.
        if (bindable is PageContentContainer container && newValue is CornerRadius newRadiusValue)
        {
            container.ContentContainer.StrokeShape = new RoundRectangle
            {
                CornerRadius = newRadiusValue
            };
        }
    }

    private static void OnHasScrollPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not PageContentContainer container)
        {
            return;
        }

        // Clear then re-add: scroll mode puts MainScroll first and BottomShadow after it, while
        // plain mode keeps only ScrolledContent as a direct child.
        if (container.HasScroll)
        {
            container.Clear();
            container.Add(container.MainScroll);
            container.Add(container.BottomShadow);
        }
        else
        {
            container.Clear();
            container.Add(container.ScrolledContent);
        }
    }

    private void MainScroll_OnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // Scroll offset, content size and own height all change the remaining distance below
            // the viewport.
            case nameof(MainScroll.ScrollY):
            case nameof(MainScroll.ContentSize):
            case nameof(Height):
                UpdateShadowVisibility();
                break;
        }
    }

    private void UpdateShadowVisibility()
    {
        // Example: content 1000, ScrollY 600, Height 380 gives 20, so the shadow shows; at ScrollY
        // 620 it is 0 and the shadow hides.
        var bottomDistance = MainScroll.ContentSize.Height - MainScroll.ScrollY - MainScroll.Height;
        if (bottomDistance > 1)
        {
            // Animates only when opacity is not already at the target, so repeated scroll events
            // don't restart the fade.
            if (BottomShadow.Opacity < 1)
                AnimateShadowVisibility(1);
        }
        else
        {
            if (BottomShadow.Opacity > 0)
                AnimateShadowVisibility(0);
        }
    }

    private void AnimateShadowVisibility(double newOpacity)
    {
        // Stops a running fade so the new one starts from the current opacity.
        BottomShadow.CancelAnimations();

        // Example: opacity 0.4 fading to 1 takes 0.6 × 250 = 150 ms.
        var duration = Convert.ToUInt32(Math.Abs(BottomShadow.Opacity - newOpacity) / 1 * ShadowAnimationLength);
        BottomShadow.FadeTo(newOpacity, duration, Easing.SinOut);
    }

    /// <summary>
    /// Adding <see cref="PageContentContainer"/> to a "xaml-based" page prevents the parent
    /// page from covering the full screen, resulting in a area of the screen not being covered
    /// by the page. <see cref="PageContentContainer"/> normally handles this itself, but for some
    /// reason we need to manually specify this.
    /// Interesting in iOS it does NOT need this, but it works fine anyway.
    /// </summary>
    private void ContentContainer_OnLoaded(object? sender, EventArgs e)
    {
        // Only without scrolling on Android: every Layout descendant of ContentContainer is set to
        // ignore the safe area.
        if (!HasScroll && _deviceInfo.GetPlatform() == Lib.MobileDevice.Contracts.Platform.Android)
            ContentContainer.GetVisualTreeDescendants().OfType<Layout>().ForEach(layout => layout.IgnoreSafeArea = true);
    }
}
