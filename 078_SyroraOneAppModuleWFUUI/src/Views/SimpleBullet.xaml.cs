namespace Syrora.OneApp.Module.WFU.UI.Views;

/// <summary>
/// View that displays a bullet character followed by text.
/// </summary>
public partial class SimpleBullet
{
    /// <summary>
    /// Backing BindableProperty for the <see cref="Text" /> property.
    /// </summary>
    [global::Bindables.Maui.BindablePropertyAttribute(typeof(string))]
    public static readonly global::Microsoft.Maui.Controls.BindableProperty TextProperty;

    /// <summary>
    /// Backing BindableProperty for the <see cref="TextStyle" /> property.
    /// </summary>
    [global::Bindables.Maui.BindablePropertyAttribute(typeof(global::Microsoft.Maui.Controls.Style))]
    public static readonly global::Microsoft.Maui.Controls.BindableProperty TextStyleProperty;

    /// <summary>
    /// InitializeComponent builds the bullet and text labels; both take their style from TextStyle,
    /// so setting it once styles the mark and the text alike.
    /// </summary>
    public SimpleBullet()
    {
        InitializeComponent();
    }
}
