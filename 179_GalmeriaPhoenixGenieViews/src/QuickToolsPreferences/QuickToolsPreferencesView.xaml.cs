/*
 * Code-behind for a WPF preferences tab whose only code-behind step is loading its XAML layout.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.QuickToolsPreferences
{
    /// <summary>
    /// Interaction logic for QuickToolsPreferencesView.xaml
    /// </summary>
    public partial class QuickToolsPreferencesView : TabPanelViewBase
    {
        #region Constructor
        public QuickToolsPreferencesView()
        {
            // Without this call the view shows none of its markup-defined content.
            this.InitializeComponent();
        }
        #endregion
    }
}
