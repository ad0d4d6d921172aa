/*
 * Code-behind for a WPF preferences tab based on TabPanelViewBase, with its layout declared in
 * XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TinnitusPreferences
{
    /// <summary>
    /// Interaction logic for TinnitusPreferencesView.xaml
    /// </summary>
    public partial class TinnitusPreferencesView : TabPanelViewBase
    {
        #region Constructor
        public TinnitusPreferencesView()
        {
            // Loads the XAML layout; named elements are set only after this call returns.
            InitializeComponent();
        }
        #endregion
    }
}
