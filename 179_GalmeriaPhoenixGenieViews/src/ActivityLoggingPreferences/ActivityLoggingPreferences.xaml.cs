/*
 * Tab panel view for activity logging preferences, built from its XAML layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ActivityLoggingPreferences
{
    /// <summary>
    /// Interaction logic for ActivityLoggingPreferencesView.xaml
    /// </summary>
    public partial class ActivityLoggingPreferencesView : TabPanelViewBase
    {
        public ActivityLoggingPreferencesView()
        {
            // Instantiates the controls declared in the matching XAML.
            InitializeComponent();
        }
    }

}
