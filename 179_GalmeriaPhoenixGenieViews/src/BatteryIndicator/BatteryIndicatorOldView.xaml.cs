/*
 * Code-behind for a PhoenixViewBase view; all layout and content come from its paired XAML.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.BatteryIndicator
{
    public partial class BatteryIndicatorOldView : PhoenixViewBase
    {
        public BatteryIndicatorOldView()
        {
            InitializeComponent();
        }
    }
}
