/*
 * Code-behind for a WPF dialog deriving from PhoenixDialogBase, with all content declared in XAML.
 */
using System.Windows.Threading;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos {
    /// <summary>
    /// Interaction logic for InstructionVideosView.xaml
    /// </summary>
    public partial class InstructionVideosView : PhoenixDialogBase {
        public InstructionVideosView() {
            // Builds the visual tree from the XAML before the dialog is shown.
            this.InitializeComponent();
        }
    }
}
