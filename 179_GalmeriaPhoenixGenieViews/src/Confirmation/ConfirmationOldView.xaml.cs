/*
 * Code-behind for a dialog view, whose constructor does nothing beyond loading its XAML-defined
 * content through InitializeComponent.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Confirmation
{
    /// <summary>
    /// Interaction logic for ConfirmationOldView.xaml
    /// </summary>
    public partial class ConfirmationOldView : PhoenixDialogBase
    {
        public ConfirmationOldView()
        {
            InitializeComponent();
        }

    }
}
