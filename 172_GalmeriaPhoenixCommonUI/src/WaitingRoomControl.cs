/*
 * A templated WPF control with five slots: client status icon, client status text, HIs status
 * text, a back button and a start-visit button. Each slot is a dependency property, so XAML can
 * assign or bind it. Like VisitControl, it only holds these elements and supplies an automation
 * peer.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.CommonUI;

public class WaitingRoomControl : Control
{
    /// <summary>
    /// These slots have null defaults. The getters cast the stored value, and a null value comes
    /// back as null.
    /// </summary>
    public static readonly DependencyProperty ClientStatusIconProperty = DependencyProperty.Register(
       nameof(ClientStatusIcon),
       typeof(FrameworkElement),
       typeof(WaitingRoomControl),
       new PropertyMetadata(default));
    public static readonly DependencyProperty ClientStatusTextProperty = DependencyProperty.Register(
       nameof(ClientStatusText),
       typeof(FrameworkElement),
       typeof(WaitingRoomControl),
       new PropertyMetadata(default));
    public static readonly DependencyProperty HIsStatusTextProperty = DependencyProperty.Register(
       nameof(HIsStatusText),
       typeof(FrameworkElement),
       typeof(WaitingRoomControl),
       new PropertyMetadata(default));
    /// <summary>
    /// The button slots are registered as ButtonBase, so SetValue rejects other element types with
    /// an ArgumentException instead of storing them.
    /// </summary>
    public static readonly DependencyProperty BackButtonProperty = DependencyProperty.Register(
       nameof(BackButton),
       typeof(ButtonBase),
       typeof(WaitingRoomControl),
       new PropertyMetadata(default));
    public static readonly DependencyProperty StartVisitButtonProperty = DependencyProperty.Register(
        nameof(StartVisitButton),
        typeof(ButtonBase),
        typeof(WaitingRoomControl),
        new PropertyMetadata(default));

    public FrameworkElement ClientStatusIcon
    {
        get => (FrameworkElement)GetValue(ClientStatusIconProperty);
        set => SetValue(ClientStatusIconProperty, value);
    }
    public FrameworkElement ClientStatusText
    {
        get => (FrameworkElement)GetValue(ClientStatusTextProperty);
        set => SetValue(ClientStatusTextProperty, value);
    }
    public FrameworkElement HIsStatusText
    {
        get => (FrameworkElement)GetValue(HIsStatusTextProperty);
        set => SetValue(HIsStatusTextProperty, value);
    }
    public ButtonBase BackButton
    {
        get => (ButtonBase)GetValue(BackButtonProperty);
        set => SetValue(BackButtonProperty, value);
    }
    public ButtonBase StartVisitButton
    {
        get => (ButtonBase)GetValue(StartVisitButtonProperty);
        set => SetValue(StartVisitButtonProperty, value);
    }
    /// <summary>
    /// Returns a FrameworkElementAutomationPeer, so automation clients can reach the control and
    /// its children.
    /// </summary>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new FrameworkElementAutomationPeer(this);
    }
}
