/*
 * Code-behind that adds no logic of its own; the wizard dialog gets its content from its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for HiFirmwareUpgradeWizardView.xaml
    /// </summary>
    public partial class HiFirmwareUpgradeWizardView : PhoenixWizardDialog
    {
        public HiFirmwareUpgradeWizardView()
        {
            // Loads the XAML layout; without this call the dialog shows none of its markup.
            this.InitializeComponent();
        }
    }
}
