using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
    /// <summary>Interaction logic for HiFirmwareUpgradeWizardFinishStepView.xaml</summary>
    public partial class HiFirmwareUpgradeWizardFinishStepView : TabPanelViewBase
    {
        /// <summary>Initializes a new instance of the HiFirmwareUpgradeWizardFinishStepView class.</summary>
        public HiFirmwareUpgradeWizardFinishStepView()
        {
            // Builds the element tree from the XAML, where bindings look up the enclosing
            // FineTuningTabView for background and save/cancel visibility.
            InitializeComponent();
        }
    }
}
