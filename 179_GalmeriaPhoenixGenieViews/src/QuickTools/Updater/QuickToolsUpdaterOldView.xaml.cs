/*
 * Tab panel code-behind; construction loads the markup-declared visual tree and adds nothing else.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.QuickTools.Updater
{
    public partial class QuickToolsUpdaterOldView : TabPanelViewBase
    {
        public QuickToolsUpdaterOldView()
        {
            InitializeComponent();
        }
    }
}
