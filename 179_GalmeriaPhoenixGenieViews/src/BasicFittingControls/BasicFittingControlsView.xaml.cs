/*
 * Code-behind for a tab panel view; the constructor only loads its XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.BasicFittingControls;

public partial class BasicFittingControlsView : TabPanelViewBase
{
    public BasicFittingControlsView()
    {
        InitializeComponent();
    }
}
