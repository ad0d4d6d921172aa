/*
 * Code-behind for a tab panel view; its constructor only builds the layout declared in XAML.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.RemoteControlAccessories
{
    /// <summary>
    /// Interaction logic for RemoteControlAccessoriesOldView.xaml
    /// </summary>
    public partial class RemoteControlAccessoriesOldView : TabPanelViewBase
    {
        public RemoteControlAccessoriesOldView()
        {
            // Loads the XAML layout; without it the view shows nothing.
            InitializeComponent();
        }
    }
}
