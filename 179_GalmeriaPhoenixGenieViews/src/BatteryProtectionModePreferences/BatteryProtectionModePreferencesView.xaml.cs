/*
 * Code-behind for a WPF tab panel view that derives from TabPanelViewBase and takes its whole
 * layout from the paired XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.BatteryProtectionModePreferences
{
    /// <summary>
    /// Interaction logic for BatteryProtectionModePreferencesView.xaml
    /// </summary>
    public partial class BatteryProtectionModePreferencesView : TabPanelViewBase
    {
        #region Constructor
        public BatteryProtectionModePreferencesView()
        {
            // Builds the controls declared in the XAML; until this runs, the named elements are
            // not set.
            InitializeComponent();
        }
        #endregion
    }
}
