namespace Galmeria.Phoenix.GenieViews.FittingRanges
{
    /// <summary>
    /// Interaction logic for FittingRangesView.xaml
    /// </summary>
    public partial class FittingRangesView
    {
        /// <summary>
        /// DataContext comes from the Locator resource, so that resource must be reachable before
        /// construction.
        /// </summary>
        public FittingRangesView()
        {
            InitializeComponent();
        }
    }
}
