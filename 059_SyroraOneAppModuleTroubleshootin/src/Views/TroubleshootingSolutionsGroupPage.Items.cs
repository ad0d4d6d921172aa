using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class TroubleshootingSolutionsGroupPage
{
    /// <summary>
    /// One entry of the other solutions: the solution's title, its command on tap.
    /// </summary>
    private object CreateOtherSolutionItem()
    {
        var element = new ArrowListElement();
        element.SetBinding(ListElement.CommandProperty, new Binding("Command"));
        element.SetBinding(
            ListElement.TitleTextProperty,
            new Binding("Solution", converter: (IValueConverter)Resources["TroubleshootingSolutionToDisplayTextConverter"]));
        return element;
    }
}
