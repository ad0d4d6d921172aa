/*
 * Code-behind for a WPF dialog built on PhoenixDialogBase; its only logic is loading the XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState
{
    /// <summary>
    /// Interaction logic for SettingsUploadConfirmationView.xaml
    /// </summary>
    public partial class SettingsUploadConfirmationView : PhoenixDialogBase
    {
        public SettingsUploadConfirmationView()
        {
            // Builds the XAML-defined content and connects named elements; without this call the
            // dialog shows nothing.
            InitializeComponent();
        }
    }
}
