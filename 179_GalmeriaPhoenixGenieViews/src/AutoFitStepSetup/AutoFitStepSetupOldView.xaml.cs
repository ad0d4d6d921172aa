using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepSetup;

/// <summary>
/// Interaction logic for AutoFitStepSetupOldView.xaml
/// </summary>
public partial class AutoFitStepSetupOldView : TabPanelViewBase
{
    public AutoFitStepSetupOldView()
    {
        // InitializeComponent builds the older setup layout from markup; its controls exist only
        // after this call.
        this.InitializeComponent();
    }
}
