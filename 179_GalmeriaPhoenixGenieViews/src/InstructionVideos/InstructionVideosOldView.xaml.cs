/*
 * Code-behind for a WPF dialog on PhoenixDialogBase; its content comes only from its XAML.
 */
using System.Windows.Threading;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos {
    /// <summary>
    /// Interaction logic for InstructionVideosOldView.xaml
    /// </summary>
    public partial class InstructionVideosOldView : PhoenixDialogBase {
        public InstructionVideosOldView() {
            // Loads the XAML markup; named elements are unusable before this runs.
            this.InitializeComponent();
        }
    }
}
