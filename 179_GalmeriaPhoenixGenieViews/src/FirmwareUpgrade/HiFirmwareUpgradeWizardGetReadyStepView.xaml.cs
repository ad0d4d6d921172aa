/*
 * Code-behind for a wizard step panel; all layout comes from XAML, loaded once when the
 * constructor runs.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for HiFirmwareUpgradeWizardGetReadyStepView.xaml
    /// </summary>
    public partial class HiFirmwareUpgradeWizardGetReadyStepView : TabPanelViewBase
    {
        public HiFirmwareUpgradeWizardGetReadyStepView()
        {
            // The generated InitializeComponent parses the markup and sets the named-element
            // fields, so it must run before those fields are read.
            this.InitializeComponent();
        }
    }
}
