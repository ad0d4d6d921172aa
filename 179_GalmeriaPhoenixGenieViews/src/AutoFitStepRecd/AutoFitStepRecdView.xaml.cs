using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepRecd;

/// <summary>
/// Interaction logic for AutoFitStepRecdView.xaml
/// </summary>
public partial class AutoFitStepRecdView : TabPanelViewBase
{
    public AutoFitStepRecdView()
    {
        // InitializeComponent builds the real-ear-to-coupler difference layout from markup before
        // its controls are used.
        this.InitializeComponent();
    }
}
