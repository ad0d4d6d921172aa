/*
 * PhoenixTool-based view whose constructor only calls InitializeComponent to build the layout
 * defined in its XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.RemAutoFit
{
    /// <summary>
    /// Interaction logic for AutoFitLaunchOldView.xaml
    /// </summary>
    public partial class AutoFitLaunchOldView : PhoenixTool
    {
        public AutoFitLaunchOldView()
        {
            InitializeComponent();
        }
    }
}
