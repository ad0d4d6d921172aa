/*
 * Tab panel view whose only behavior is building its UI from XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.QuickTools.Accessories
{
    public partial class QuickToolsAccessoriesView : TabPanelViewBase
    {
        public QuickToolsAccessoriesView()
        {
            InitializeComponent();
        }
    }
}
