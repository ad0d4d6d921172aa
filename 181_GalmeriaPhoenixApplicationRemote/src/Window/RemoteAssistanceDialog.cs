/*
 * A dialog built on PhoenixDialogBase that adds bindable properties for a close command, close and
 * maximize button visibility, a collapsed header and a resize mode. The properties only store
 * values; any visual effect comes from whatever styles or bindings read them.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Window;
using global::Galmeria.Phoenix.CommonUI;
using System.Windows;

public class RemoteAssistanceDialog : PhoenixDialogBase
{
    /// <summary>
    /// The default is null, so no close command exists unless one is set or bound.
    /// </summary>
    public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
        nameof(CloseCommand),
        typeof(UICommand),
        typeof(RemoteAssistanceDialog),
        new PropertyMetadata(default(UICommand)));

    public static readonly DependencyProperty ShowCloseButtonProperty = DependencyProperty.Register(
        nameof(ShowCloseButton),
        typeof(bool),
        typeof(RemoteAssistanceDialog),
        new PropertyMetadata(false));

    public static readonly DependencyProperty ShowMaximizeButtonProperty = DependencyProperty.Register(
            nameof(ShowMaximizeButton),
            typeof(bool),
            typeof(RemoteAssistanceDialog),
            new PropertyMetadata(false));

    public static readonly DependencyProperty IsHeaderCollapsedProperty = DependencyProperty.Register(
            nameof(IsHeaderCollapsed),
            typeof(bool),
            typeof(RemoteAssistanceDialog),
            new PropertyMetadata(false));

    /// <summary>
    /// The default is CanResize, while every bool property here defaults to false.
    /// </summary>
    public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register(
            "ResizeModeProperty",
            typeof(ResizeMode),
            typeof(RemoteAssistanceDialog),
            new PropertyMetadata(ResizeMode.CanResize));

    /// <summary>
    /// XAML and bindings set dependency properties directly and bypass these wrappers, so any logic
    /// added to a wrapper would not run for them.
    /// </summary>
    public UICommand CloseCommand
    {
        get => (UICommand)this.GetValue(CloseCommandProperty);
        set => this.SetValue(CloseCommandProperty, value);
    }

    public bool ShowCloseButton
    {
        get => (bool)this.GetValue(ShowCloseButtonProperty);
        set => this.SetValue(ShowCloseButtonProperty, value);
    }

    public bool ShowMaximizeButton
    {
        get => (bool)this.GetValue(ShowMaximizeButtonProperty);
        set => this.SetValue(ShowMaximizeButtonProperty, value);
    }

    public bool IsHeaderCollapsed
    {
        get => (bool)this.GetValue(IsHeaderCollapsedProperty);
        set => this.SetValue(IsHeaderCollapsedProperty, value);
    }

    public ResizeMode ResizeMode
    {
        get => (ResizeMode)this.GetValue(ResizeModeProperty);
        set => this.SetValue(ResizeModeProperty, value);
    }
}
