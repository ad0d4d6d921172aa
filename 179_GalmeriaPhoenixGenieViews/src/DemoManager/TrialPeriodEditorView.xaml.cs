/*
 * Code-behind deriving from TabPanelViewBase; construction does nothing but load the XAML markup.
 */
namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    using Galmeria.Phoenix.CommonUI;

    public partial class TrialPeriodEditorView : TabPanelViewBase
    {
        public TrialPeriodEditorView()
        {
            InitializeComponent();
        }
    }
}
