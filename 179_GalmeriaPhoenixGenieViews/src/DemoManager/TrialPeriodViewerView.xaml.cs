/*
 * Code-behind deriving from PhoenixViewBase whose constructor just builds its XAML-declared
 * content.
 */
namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    using Galmeria.Phoenix.CommonUI;

    public partial class TrialPeriodViewerView : PhoenixViewBase
    {
        public TrialPeriodViewerView()
        {
            InitializeComponent();
        }
    }
}
