/*
 * Builds the view's XAML-declared content when the view is constructed.
 */
namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    public partial class InstrumentSelectionView
    {
        public InstrumentSelectionView()
        {
            InitializeComponent();
        }
    }
}
