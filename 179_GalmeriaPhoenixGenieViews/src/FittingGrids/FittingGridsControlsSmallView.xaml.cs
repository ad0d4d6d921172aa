/*
 * Code-behind for a XAML view based on PhoenixViewBase; its constructor only builds the markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    public partial class FittingGridsControlsSmallView : PhoenixViewBase
    {
        #region Constructors and Destructors

        public FittingGridsControlsSmallView()
        {
            // Loads the paired XAML; without this call, none of the view's declared elements
            // exist.
            InitializeComponent();
        }

        #endregion
    }
}
