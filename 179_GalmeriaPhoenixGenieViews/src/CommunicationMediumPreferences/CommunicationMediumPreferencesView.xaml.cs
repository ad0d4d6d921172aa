/*
 * Code-behind for a WPF view derived from TabPanelViewBase; its only work is loading its XAML
 * layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.CommunicationMediumPreferences
{
    /// <summary>
    /// Interaction logic for CommunicationMediumPreferencesView.xaml
    /// </summary>
    public partial class CommunicationMediumPreferencesView : Galmeria.Phoenix.CommonUI.TabPanelViewBase
    {
        #region Constructor
        public CommunicationMediumPreferencesView()
        {
            // Loads the paired XAML markup; without this call the view shows no content.
            InitializeComponent();
        }
        #endregion
    }
}
