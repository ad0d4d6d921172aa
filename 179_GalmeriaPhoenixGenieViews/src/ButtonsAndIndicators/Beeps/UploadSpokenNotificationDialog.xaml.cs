/*
 * Code-behind for a dialog built on PhoenixDialogBase; its constructor loads the XAML-defined
 * dialog content and nothing more.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps
{
    public partial class UploadSpokenNotificationDialog : PhoenixDialogBase
    {
        public UploadSpokenNotificationDialog()
        {
            InitializeComponent();
        }
    }
}
