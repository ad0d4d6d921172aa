/*
 * Code-behind for a WPF tab panel view that derives from TabPanelViewBase, with every control
 * declared in XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.RemoteAssistancePreferences
{
    /// <summary>
    /// Interaction logic for RemoteAssistancePreferencesView.xaml
    /// </summary>
    public partial class RemoteAssistancePreferencesView : TabPanelViewBase
    {
        #region Constructor
        public RemoteAssistancePreferencesView()
        {
            // Loads the XAML so named elements exist before any later constructor code uses them.
            InitializeComponent();
        }
        #endregion
    }
}
