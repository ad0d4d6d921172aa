/*
 * Code-behind for a tab panel view whose content is declared in its XAML markup.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.RemoteControlAccessories
{
    /// <summary>
    /// Interaction logic for RemoteControlAccessoriesView.xaml
    /// </summary>
    public partial class RemoteControlAccessoriesView : TabPanelViewBase
    {
        public RemoteControlAccessoriesView()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
