/*
 * Code-behind for another dialog; its constructor likewise just loads the XAML-defined layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.QuickTools
{
    public partial class QuickToolsView : PhoenixDialogBase
    {
        public QuickToolsView()
        {
            InitializeComponent();
        }
    }
}
