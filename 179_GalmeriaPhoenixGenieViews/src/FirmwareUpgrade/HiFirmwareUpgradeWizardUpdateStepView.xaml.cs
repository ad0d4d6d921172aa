/*
 * Code-behind for another wizard step panel, built the same way: construction just loads the XAML
 * layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for HiFirmwareUpgradeWizardUpdateStepView.xaml
    /// </summary>
    public partial class HiFirmwareUpgradeWizardUpdateStepView : TabPanelViewBase
    {
        public HiFirmwareUpgradeWizardUpdateStepView()
        {
            // Logic added here belongs after this call, since elements named in the markup are
            // null until it completes.
            this.InitializeComponent();
        }
    }
}
