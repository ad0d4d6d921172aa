/*
 * Constructs this XAML-backed class, loading its paired markup through InitializeComponent when
 * created.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class TintedImageStyles
{
    public TintedImageStyles()
    {
        InitializeComponent();
    }
}
