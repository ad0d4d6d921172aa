namespace Galmeria.Phoenix.GenieViews.AutoFitStepUnaided
{
    /// <summary>
    /// The AutoFit unaided step (view model <see cref="AutoFitStepUnaidedViewModel"/>; the page AutoFitStepUnaidedModule registers).
    /// </summary>
    public partial class AutoFitStepUnaidedView : Galmeria.Phoenix.CommonUI.TabPanelViewBase
    {
        public AutoFitStepUnaidedView()
        {
            this.InitializeComponent();
        }
    }
}
