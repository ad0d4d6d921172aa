/*
 * Code-behind for a WPF view derived from TabPanelViewBase whose constructor only loads its XAML
 * layout.
 */
using System.CodeDom.Compiler;

namespace Galmeria.Phoenix.GenieViews.ConfigurePediatricsPreferences
{
    /// <summary>
    /// Interaction logic for PediatricOpenSoundNavigatorPreferencesView.xaml
    /// </summary>
    public partial class PediatricOpenSoundNavigatorPreferencesView : Galmeria.Phoenix.CommonUI.TabPanelViewBase
    {
        public PediatricOpenSoundNavigatorPreferencesView()
        {
            // Builds the XAML element tree, so named elements exist before anything uses them.
            InitializeComponent();
        }
    }
}
