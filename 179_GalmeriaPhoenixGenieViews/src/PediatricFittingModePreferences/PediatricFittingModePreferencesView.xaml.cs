/*
 * Code-behind with no behaviour beyond constructing the TabPanelViewBase-derived panel that its
 * XAML markup defines.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PediatricFittingModePreferences
{
    /// <summary>
    /// Interaction logic for PediatricFittingModePreferencesView.xaml
    /// </summary>
    public partial class PediatricFittingModePreferencesView : TabPanelViewBase
    {
        public PediatricFittingModePreferencesView()
        {
            // Builds the XAML-declared element tree and hooks up its named fields and event
            // handlers for this instance.
            InitializeComponent();
        }
    }
}
