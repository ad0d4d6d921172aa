/*
 * Code-behind for a PhoenixViewBase view; constructing it just builds the element tree declared in
 * its XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview
{
    public partial class FamilyFeaturesOverviewView : PhoenixViewBase
    {
        public FamilyFeaturesOverviewView()
        {
            InitializeComponent();
        }
    }
}
