/*
 * Content control for battery life span that exposes a Layout dependency property defaulting to
 * Layout.Normal, so its layout can be set or bound from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.ReusableParts.Batteries;

public partial class BatteryLifeSpan : ContentControl
{
    public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(nameof(Layout), typeof(Layout), typeof(BatteryLifeSpan), new(Layout.Normal));

    public BatteryLifeSpan() => InitializeComponent();

    public Layout Layout {
        get => (Layout)GetValue(LayoutProperty);
        set => SetValue(LayoutProperty, value);
    }
}
