/*
 * Code-behind for a dialog defined in XAML and derived from PhoenixSideableDialog; its constructor
 * only loads the markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ReprescribeSettings
{
    /// <summary>
    /// Interaction logic for ReprescribeSettingsView.xaml
    /// </summary>
    public partial class ReprescribeSettingsView : PhoenixSideableDialog
    {
        public ReprescribeSettingsView()
        {
            // Builds the controls declared in the markup, so named elements are null until this
            // call.
            InitializeComponent();
        }
    }
}
