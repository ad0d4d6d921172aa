/*
 * Declares a MAUI notice control with bindable embedded content, icon, formatted text, state and
 * tap command; child content written in XAML without a property name is assigned to
 * EmbeddedContent.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

[Open]
[ContentProperty(nameof(EmbeddedContent))]
public partial class Notice
{
    [Bindables.Maui.BindableProperty(typeof(View))] public static readonly BindableProperty EmbeddedContentProperty;
    [Bindables.Maui.BindableProperty(typeof(ICommand))] public static readonly BindableProperty TapCommandProperty;
    /// <summary>
    /// Typed as object so any bound value can travel alongside TapCommand.
    /// </summary>
    [Bindables.Maui.BindableProperty(typeof(object))] public static readonly BindableProperty TapCommandParameterProperty;
    [Bindables.Maui.BindableProperty(typeof(ImageSource))] public static readonly BindableProperty IconSourceProperty;
    [Bindables.Maui.BindableProperty(typeof(FormattedString))] public static readonly BindableProperty TextProperty;
    [Bindables.Maui.BindableProperty(typeof(NoticeState))] public static readonly BindableProperty NoticeStateProperty;

    public Notice()
    {
        // Builds the paired XAML layout; named elements exist only after this call.
        InitializeComponent();
    }
}
