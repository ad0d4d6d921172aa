/*
 * Code-behind for a WPF view on PhoenixViewBase; its constructor loads the layout declared in the
 * matching XAML.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.FittingGraph;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Interaction logic for DualFittingGraphsView.xaml
    /// </summary>
    public partial class DualFittingGraphsView : PhoenixViewBase
    {
        public DualFittingGraphsView()
        {
            // InitializeComponent builds the XAML-declared elements, so they only exist after this
            // call.
            InitializeComponent();
        }
    }
}
