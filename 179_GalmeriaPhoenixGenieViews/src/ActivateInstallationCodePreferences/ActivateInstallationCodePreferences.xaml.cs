/*
 * Tab panel view whose constructor only loads the XAML-defined layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ActivateInstallationCodePreferences
{
    /// <summary>
    /// Interaction logic for ActivateInstallationCodePreferencesView.xaml
    /// </summary>
    public partial class ActivateInstallationCodePreferencesView : TabPanelViewBase
    {
        public ActivateInstallationCodePreferencesView()
        {
            // Any code added here that touches controls must follow this call.
            InitializeComponent();
        }
    }
}
