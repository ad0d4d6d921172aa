/*
 * Dialog code-behind with no logic of its own: the constructor only builds the paired XAML layout,
 * and dialog behavior comes from PhoenixDialogBase.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.LeaveRemTool
{
    /// <summary>
    /// Interaction logic for LeaveRemToolView.xaml
    /// </summary>
    public partial class LeaveRemToolView : PhoenixDialogBase
    {
        public LeaveRemToolView()
        {
            InitializeComponent();
        }
    }
}
