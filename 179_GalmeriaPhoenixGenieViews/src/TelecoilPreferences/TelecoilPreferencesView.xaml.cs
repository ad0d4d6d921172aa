/*
 * Code-behind for a WPF preferences tab built on TabPanelViewBase, with all visual content defined
 * in XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TelecoilPreferences
{
    /// <summary>
    /// Interaction logic for TelecoilPreferencesView.xaml
    /// </summary>
    public partial class TelecoilPreferencesView : TabPanelViewBase
    {
        #region Constructor
        public TelecoilPreferencesView()
        {
            // Builds the markup-declared controls; no other set-up happens in this constructor.
            InitializeComponent();
        }
        #endregion
    }
}
