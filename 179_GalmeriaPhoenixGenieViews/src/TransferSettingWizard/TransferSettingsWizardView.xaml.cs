/*
 * Code-behind for a XAML-defined PhoenixWizardDialog; the constructor only loads its paired markup
 * through InitializeComponent.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TransferSettingWizard
{
    public partial class TransferSettingsWizardView : PhoenixWizardDialog
    {
        public TransferSettingsWizardView()
        {
            InitializeComponent();
        }
    }
}
