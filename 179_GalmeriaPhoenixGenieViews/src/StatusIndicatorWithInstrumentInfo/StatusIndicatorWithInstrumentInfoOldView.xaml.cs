/*
 * Code-behind for a WPF view whose content is defined entirely in its XAML markup.
 */
namespace Galmeria.Phoenix.GenieViews.StatusIndicatorWithInstrumentInfo;

public partial class StatusIndicatorWithInstrumentInfoOldView
{
    public StatusIndicatorWithInstrumentInfoOldView()
    {
        // Loads the paired XAML markup and builds its element tree.
        InitializeComponent();
    }
}
