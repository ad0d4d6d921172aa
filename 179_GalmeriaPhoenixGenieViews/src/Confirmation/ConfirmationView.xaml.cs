/*
 * Code-behind for a dialog view; its constructor only loads the XAML-defined layout by calling
 * InitializeComponent.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Confirmation
{
    /// <summary>
    /// Interaction logic for ConfirmationView.xaml
    /// </summary>
    public partial class ConfirmationView : PhoenixDialogBase
    {
        public ConfirmationView()
        {
            InitializeComponent();
        }

    }
}
