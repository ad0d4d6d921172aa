/*
 * Code-behind for a dialog that can also be hosted as a tab, where its window title is reused as
 * the tab label.
 */
#nullable enable

using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.MissingScreen {
    /// <summary>
    /// Interaction logic for MissingScreenView.xaml
    /// </summary>
    public partial class MissingScreenView : PhoenixDialogBase, ITabPanel {
        public MissingScreenView() {
            InitializeComponent();
        }

        /// <summary>
        /// Evaluated on every access, so the label follows any later change to Title.
        /// </summary>
        public string TabLabel => this.Title;
    }
}
