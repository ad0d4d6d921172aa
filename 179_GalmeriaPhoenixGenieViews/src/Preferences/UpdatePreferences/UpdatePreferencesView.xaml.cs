/*
 * Code-behind for a tab panel view with no logic of its own; its layout comes from the paired
 * XAML.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Preferences.UpdatePreferences
{
    /// <summary>
    /// Interaction logic for UpdatePreferencesView.xaml
    /// </summary>
    public partial class UpdatePreferencesView : TabPanelViewBase
    {
        public UpdatePreferencesView()
        {
            // Loads the XAML, so named elements are unset until this call runs.
            InitializeComponent();
        }

    }
}
