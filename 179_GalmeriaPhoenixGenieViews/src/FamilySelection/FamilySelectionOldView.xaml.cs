/*
 * Code-behind for a PhoenixTool whose constructor only loads its XAML-declared content.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FamilySelection
{
    public partial class FamilySelectionOldView : PhoenixTool
    {
        public FamilySelectionOldView()
        {
            InitializeComponent();
        }
    }
}
