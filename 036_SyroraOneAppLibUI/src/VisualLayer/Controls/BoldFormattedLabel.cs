/*
 * Label whose [b]...[/b] sections in Format are shown with FormatStyle.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed class BoldFormattedLabel : FormattedLabel
{
    public BoldFormattedLabel()
        : base("b")
    {
    }

}
