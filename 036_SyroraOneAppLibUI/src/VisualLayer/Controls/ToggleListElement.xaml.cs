using Bindables.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// <see cref="ListElement" /> which encapsulates a <see cref="ToggleControl" />.
/// </summary>
public sealed partial class ToggleListElement : ListElement
{
    /// <summary>
    /// The bindable property for <see cref="IsToggled" />.
    /// </summary>
    [BindableProperty(typeof(bool), BindingMode = BindingMode.TwoWay)]
    public static readonly BindableProperty IsToggledProperty;

    /// <summary>
    /// Creates a new <see cref="ToggleListElement" />.
    /// </summary>
    public ToggleListElement()
    {
        // Loads the XAML that binds the inner ToggleControl to IsToggled by the root's x:Name, so
        // the toggle and this property stay in sync.
        InitializeComponent();
    }
}
