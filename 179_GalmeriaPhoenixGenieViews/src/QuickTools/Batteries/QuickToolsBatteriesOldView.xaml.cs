/*
 * Code-behind whose constructor just calls InitializeComponent, building this tab panel from its
 * XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.QuickTools.Batteries
{
    public partial class QuickToolsBatteriesOldView : TabPanelViewBase
    {
        public QuickToolsBatteriesOldView()
        {
            InitializeComponent();
        }
    }
}
