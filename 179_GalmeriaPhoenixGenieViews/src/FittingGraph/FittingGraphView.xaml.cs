/*
 * Code-behind for a XAML view derived from PhoenixViewBase; its only logic loads the markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Interaction logic for FittingGraphView.xaml
    /// </summary>
    public partial class FittingGraphView : PhoenixViewBase
    {
        public FittingGraphView()
        {
            // Builds the XAML-declared elements; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
