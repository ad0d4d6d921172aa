/*
 * Code-behind for a WPF header view on PhoenixViewBase; its constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Interaction logic for FittingGraphHeaderView.xaml
    /// </summary>
    public partial class FittingGraphHeaderView : PhoenixViewBase
    {
        public FittingGraphHeaderView()
        {
            // Until this call runs, no XAML-declared element of the view exists.
            InitializeComponent();
        }
    }
}
