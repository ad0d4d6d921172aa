using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using Bindables.Maui;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.Behaviors;

/// <summary>
/// Off Android (SystemBarsBehavior.android.cs paints the bars there): the platform has no status or
/// navigation bar to paint, so the behavior only holds the values the page sets.
/// </summary>
public sealed partial class SystemBarsBehavior : Behavior<Page>
{
    private static Color _defaultStatusBarColor = Colors.Transparent;
    private static StatusBarStyle _defaultStatusBarStyle = StatusBarStyle.Default;

    [BindableProperty(typeof(Color), DefaultValueField = nameof(_defaultStatusBarColor))]
    public static readonly BindableProperty StatusBarColorProperty;

    [BindableProperty(typeof(StatusBarStyle), DefaultValueField = nameof(_defaultStatusBarStyle))]
    public static readonly BindableProperty StatusBarStyleProperty;

    public AppStatusBarStyle AppStatusBarStyle { get; set; }
}
