using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings
{
    /// <summary>
    /// Interaction logic for IncompatibleSettingsView.xaml
    /// </summary>
    public partial class IncompatibleSettingsView : PhoenixSideableDialog
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public IncompatibleSettingsView()
        {
            // Builds the visual tree and element fields from the paired markup file; they are
            // unusable until this runs.
            InitializeComponent();
        }
    }
}
