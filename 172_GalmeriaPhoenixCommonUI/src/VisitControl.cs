/*
 * A templated WPF control with five element slots: video, refresh button, indicators, HIs status
 * bar and menu. Each slot is a dependency property, so XAML can assign or bind it, and the
 * property system holds the values. The control adds no behaviour of its own beyond its automation
 * peer.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.CommonUI;

public class VisitControl : Control
{
    /// <summary>
    /// Every slot is registered with a null default, so a slot left unset reads back as null
    /// through its getter.
    /// </summary>
    public static readonly DependencyProperty VideoControlerProperty = DependencyProperty.Register(
        nameof(VideoControler),
        typeof(FrameworkElement),
        typeof(VisitControl),
        new PropertyMetadata(default));
    public static readonly DependencyProperty RefreshButtonProperty = DependencyProperty.Register(
        nameof(RefreshButton),
        typeof(ButtonBase),
        typeof(VisitControl),
        new PropertyMetadata(default));
    public static readonly DependencyProperty IndicatorsProperty = DependencyProperty.Register(
        nameof(Indicators),
        typeof(FrameworkElement),
        typeof(VisitControl),
        new PropertyMetadata(default));
    public static readonly DependencyProperty HIsStatusBarProperty = DependencyProperty.Register(
        nameof(HIsStatusBar),
        typeof(FrameworkElement),
        typeof(VisitControl),
        new PropertyMetadata(default));
    public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(
        nameof(Menu),
        typeof(FrameworkElement),
        typeof(VisitControl),
        new PropertyMetadata(default));

    /// <summary>
    /// SetValue accepts only a FrameworkElement because of the registered type, while this getter
    /// casts to ControlFactory, so a stored value must satisfy both to be read back without an
    /// InvalidCastException.
    /// </summary>
    public ControlFactory VideoControler
    {
        get => (ControlFactory)GetValue(VideoControlerProperty);
        set => SetValue(VideoControlerProperty, value);
    }
    public ButtonBase RefreshButton
    {
        get => (ButtonBase)GetValue(RefreshButtonProperty);
        set => SetValue(RefreshButtonProperty, value);
    }
    public FrameworkElement Indicators
    {
        get => (FrameworkElement)GetValue(IndicatorsProperty);
        set => SetValue(IndicatorsProperty, value);
    }
    public FrameworkElement HIsStatusBar
    {
        get => (FrameworkElement)GetValue(HIsStatusBarProperty);
        set => SetValue(HIsStatusBarProperty, value);
    }
    public FrameworkElement Menu
    {
        get => (FrameworkElement)GetValue(MenuProperty);
        set => SetValue(MenuProperty, value);
    }
    /// <summary>
    /// Gives the control an automation peer of its own, so UI automation clients can find it in the
    /// automation tree.
    /// </summary>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new FrameworkElementAutomationPeer(this);
    }
}
