/*
 * Toolbar view code-behind; its constructor only loads the XAML-defined layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ToolBar
{
    public partial class ToolBarView : PhoenixViewBase
    {
        public ToolBarView()
        {
            InitializeComponent();
        }
    }
}
