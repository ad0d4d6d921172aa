/*
 * Code-behind with no logic of its own: it only builds the tab panel view that its paired XAML
 * markup declares.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PasswordProtectionPreferences
{
    /// <summary>
    /// Interaction logic for PasswordProtectionPreferencesOldView.xaml
    /// </summary>
    public partial class PasswordProtectionPreferencesOldView : TabPanelViewBase
    {
        public PasswordProtectionPreferencesOldView()
        {
            // Loads the paired XAML into this instance; without this call the panel would display
            // none of its declared elements.
            InitializeComponent();
        }
    }
}
