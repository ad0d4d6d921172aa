/*
 * Larger counterpart view, also based on PhoenixViewBase, with no logic beyond loading markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    public partial class FittingGridsControlsView : PhoenixViewBase
    {
        #region Constructors and Destructors

        public FittingGridsControlsView()
        {
            // Builds the elements declared in this view's XAML file.
            InitializeComponent();
        }

        #endregion
    }
}
