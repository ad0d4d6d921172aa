/*
 * Code-behind on TabPanelViewBase whose constructor only builds the content declared in XAML.
 */
namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    using Galmeria.Phoenix.CommonUI;

    public partial class TrialPeriodEditorOldView : TabPanelViewBase
    {
        public TrialPeriodEditorOldView()
        {
            InitializeComponent();
        }
    }
}
