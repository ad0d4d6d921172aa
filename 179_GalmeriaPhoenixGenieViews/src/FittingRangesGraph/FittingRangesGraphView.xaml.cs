/*
 * Code-behind for a WPF view based on PhoenixViewBase that only loads its XAML; warning 1591
 * (missing XML docs) is suppressed.
 */
#pragma warning disable 1591

namespace Galmeria.Phoenix.GenieViews.FittingRangesGraph
{
    using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.DataModel;

    /// <summary>
    /// Interaction logic for FittingRangesGraphView.xaml
    /// </summary>
    public partial class FittingRangesGraphView : PhoenixViewBase
    {
        public FittingRangesGraphView()
        {
            // Builds the XAML-defined element tree; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
