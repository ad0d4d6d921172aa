/*
 * Code-behind on PhoenixViewBase; the constructor only loads the layout its XAML declares.
 */
namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    using Galmeria.Phoenix.CommonUI;

    public partial class TrialPeriodViewerOldView : PhoenixViewBase
    {
        public TrialPeriodViewerOldView()
        {
            this.InitializeComponent();
        }
    }
}
