/*
 * Code-behind for a WPF view built on PhoenixViewBase, whose constructor only loads its
 * XAML-defined content.
 */
namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    using System.Windows.Controls;

    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for FittingGridsViewOld.xaml.
    /// </summary>
    public partial class FittingGridsViewOld
        : PhoenixViewBase
    {
        public FittingGridsViewOld()
        {
            // Builds the elements declared in the markup; without this call the view stays empty.
            this.InitializeComponent();
        }
    }
}
