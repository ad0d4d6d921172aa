/*
 * On Android, this paints the system bars with a theme colour that follows dark mode. The colour
 * is reapplied on attach, on each navigation to the page, on each app theme change, and when
 * either bindable status-bar property changes. The colour always comes from GetBarsColor and the
 * style from AppStatusBarStyle. StatusBarColor serves only as a switch: while it is null, attach
 * and property changes apply nothing.
 */
using CommunityToolkit.Maui.Core;
using Syrora.OneApp.Lib.UI.VisualLayer.Page.SystemBars;
using Microsoft.Maui.Controls;
using Bindables.Maui;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.Behaviors;

public sealed partial class SystemBarsBehavior : PlatformBehavior<Page>
{
    /// <summary>
    /// These static fields supply the default values of the generated bindable properties through
    /// DefaultValueField.
    /// </summary>
    private static Color _defaultStatusBarColor = Colors.Transparent;
    private static StatusBarStyle _defaultStatusBarStyle = StatusBarStyle.Default;

    [BindableProperty(typeof(Color), DefaultValueField = nameof(_defaultStatusBarColor))]
    public static readonly BindableProperty StatusBarColorProperty;

    [BindableProperty(typeof(StatusBarStyle), DefaultValueField = nameof(_defaultStatusBarStyle))]
    public static readonly BindableProperty StatusBarStyleProperty;

    public AppStatusBarStyle AppStatusBarStyle { get; set; }

    protected override void OnAttachedTo(Page bindable, Android.Views.View platformView)
    {
        if (StatusBarColor != null)
        {
            SystemBars.UpdateBars(GetBarsColor(), AppStatusBarStyle);
        }

        bindable.NavigatedTo += PageChanged;
        // With no current application, theme changes are not tracked; only navigation triggers
        // updates.
        if (Application.Current != null)
        {
            Application.Current.RequestedThemeChanged += PageChanged;
        }
    }

    protected override void OnDetachedFrom(Page bindable, Android.Views.View platformView)
    {
        // This mirrors the subscriptions made in OnAttachedTo, including the same null check on
        // the application.
        bindable.NavigatedTo -= PageChanged;
        if (Application.Current != null)
        {
            Application.Current.RequestedThemeChanged -= PageChanged;
        }
    }

    private void PageChanged(object? sender, EventArgs e)
    {
        SystemBars.UpdateBars(GetBarsColor(), AppStatusBarStyle);
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // A null StatusBarColor suppresses all updates from property changes.
        if (StatusBarColor == null)
        {
            return;
        }

        if (propertyName == StatusBarStyleProperty.PropertyName ||
            propertyName == StatusBarColorProperty.PropertyName)
        {
            SystemBars.UpdateBars(GetBarsColor(), AppStatusBarStyle);
        }
    }

    public Color GetBarsColor()
    {
        // This picks the light or dark resource by key from the application's resources. It
        // assumes an application exists and that both keys are defined.
        return !SystemBars.IsUsingDarkMode()
            ? Application.Current!.GetResource<Color>("Theme_05_Light_Color")
            : Application.Current!.GetResource<Color>("Theme_05_Dark_Color");
    }
}
