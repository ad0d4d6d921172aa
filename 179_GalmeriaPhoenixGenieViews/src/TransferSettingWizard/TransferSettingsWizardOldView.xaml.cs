/*
 * Code-behind for a XAML-defined dialog on PhoenixDialogBase; the constructor only loads its
 * paired markup through InitializeComponent.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TransferSettingWizard
{
    public partial class TransferSettingsWizardOldView : PhoenixDialogBase
    {
        public TransferSettingsWizardOldView()
        {
            InitializeComponent();
        }
    }
}
