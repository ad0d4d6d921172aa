using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepSetup;

/// <summary>
/// Interaction logic for AutoFitStepSetupView.xaml
/// </summary>
public partial class AutoFitStepSetupView : TabPanelViewBase
{
    public AutoFitStepSetupView()
    {
        // InitializeComponent builds the setup layout from markup before any of its controls are
        // used.
        this.InitializeComponent();
    }
}
