/*
 * Code-behind for a dialog whose content is declared entirely in XAML and loaded by the
 * constructor.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for ReleaseNotesOldView.xaml
    /// </summary>
    public partial class ReleaseNotesOldView : PhoenixDialogBase
    {
        public ReleaseNotesOldView()
        {
            // Elements named in the XAML stay unset until this call returns.
            this.InitializeComponent();
        }
    }
}
