/*
 * Code-behind for a PhoenixViewBase view whose constructor only loads the layout declared in its
 * paired XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview
{
    public partial class FamilyFeaturesOverviewOldView : PhoenixViewBase
    {
        public FamilyFeaturesOverviewOldView()
        {
            InitializeComponent();
        }
    }
}
