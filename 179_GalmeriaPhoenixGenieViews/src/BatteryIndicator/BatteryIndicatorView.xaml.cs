/*
 * Code-behind for a second PhoenixViewBase view, likewise defined wholly by its paired XAML.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.BatteryIndicator
{
    public partial class BatteryIndicatorView : PhoenixViewBase
    {
        public BatteryIndicatorView()
        {
            InitializeComponent();
        }
    }
}
