/*
 * Code-behind whose only work is to build, on construction, the tab panel view declared in its
 * XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PasswordProtectionPreferences
{
    /// <summary>
    /// Interaction logic for PasswordProtectionPreferencesView.xaml
    /// </summary>
    public partial class PasswordProtectionPreferencesView : TabPanelViewBase
    {
        public PasswordProtectionPreferencesView()
        {
            // Creates the elements declared in the XAML; leaving it out leaves the panel empty.
            InitializeComponent();
        }
    }
}
