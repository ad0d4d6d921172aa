using System.Windows.Controls;
// using Galmeria.Phoenix.Config.Contracts;
using Galmeria.Phoenix.CommonUI;
using System.Windows;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    /// <summary>
    /// Interaction logic for FittingGridsResolutionSelectorSmallView.xaml
    /// </summary>
    public partial class FittingGridsResolutionSelectorSmallView : PhoenixViewBase
    {
        #region Ctor

        /// <summary>
        /// The constructor
        /// </summary>
        public FittingGridsResolutionSelectorSmallView()
        {
            // InitializeComponent loads the compact XAML layout and creates its named elements; it
            // must run before any code touches those elements, or they would still be null.
            InitializeComponent();
        }

        #endregion Ctor
    }
}
