/*
 * Dialog code-behind deriving from PhoenixDialogBase; construction only loads the controls
 * declared in its XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.QuickToolsConfirmationDialog
{
    public partial class QuickToolsConfirmationDialogOldView : PhoenixDialogBase
    {
        public QuickToolsConfirmationDialogOldView()
        {
            InitializeComponent();
        }
    }
}
