/*
 * Code-behind for a dialog; construction only loads the XAML-declared content, with no extra
 * logic.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for ReleaseNotesView.xaml
    /// </summary>
    public partial class ReleaseNotesView : PhoenixDialogBase
    {
        public ReleaseNotesView()
        {
            // Setup code added to this constructor must follow this call, which creates the
            // markup's elements.
            this.InitializeComponent();
        }
    }
}
