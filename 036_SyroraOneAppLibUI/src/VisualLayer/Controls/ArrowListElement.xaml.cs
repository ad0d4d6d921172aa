namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// A <see cref="ListElement"/> with an arrow on the right (aka. pointing right).
/// </summary>
public sealed partial class ArrowListElement
{
    /// <summary>
    /// Instantiates this instance of the <see cref="ArrowListElement"/> class.
    /// </summary>
    public ArrowListElement()
    {
        // Loads the XAML that puts the theme-aware arrow icon into the inherited RightContent
        // slot.
        InitializeComponent();
    }
}
