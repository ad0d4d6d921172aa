using System.Windows.Controls;
using System.Windows;
// using Galmeria.Phoenix.Config.Contracts;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    /// <summary>
    /// Interaction logic for FittingGridsResolutionSelectorView.xaml
    /// </summary>
    public partial class FittingGridsResolutionSelectorView : PhoenixViewBase
    {
        #region Ctor

        /// <summary>
        /// The constructor
        /// </summary>
        public FittingGridsResolutionSelectorView()
        {
            // Loads the full-size XAML layout and wires its named elements; anything added here
            // that uses them must come after this call.
            InitializeComponent();
        }

        #endregion Ctor
    }
}
