/*
 * Code-behind for a tab panel view with no logic of its own; its layout comes from the paired
 * XAML.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.GraphPreferences
{
    /// <summary>
    /// Interaction logic for GraphPreferencesView.xaml
    /// </summary>
    public partial class GraphPreferencesView : TabPanelViewBase
    {
        public GraphPreferencesView()
        {
            // Loads the XAML, so named elements are unset until this call runs.
            InitializeComponent();
        }

    }
}
