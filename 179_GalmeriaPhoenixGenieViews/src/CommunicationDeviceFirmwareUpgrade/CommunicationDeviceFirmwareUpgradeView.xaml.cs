/*
 * Code-behind for a WPF dialog built on PhoenixDialogBase; its constructor creates the controls
 * declared in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.CommunicationDeviceFirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for CommunicationDeviceFirmwareUpgradeView.xaml
    /// </summary>
    public partial class CommunicationDeviceFirmwareUpgradeView : PhoenixDialogBase
    {
        public CommunicationDeviceFirmwareUpgradeView()
        {
            // Loads the XAML markup; without this call, the dialog's declared controls and
            // bindings are never created.
            this.InitializeComponent();
        }
    }
}
