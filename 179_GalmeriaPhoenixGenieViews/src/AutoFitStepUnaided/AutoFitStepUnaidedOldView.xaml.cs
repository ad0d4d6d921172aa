namespace Galmeria.Phoenix.GenieViews.AutoFitStepUnaided
{
    /// <summary>
    /// The AutoFit unaided step (view model <see cref="AutoFitStepUnaidedViewModel"/>; the page AutoFitStepUnaidedModule registers).
    /// </summary>
    public partial class AutoFitStepUnaidedOldView : Galmeria.Phoenix.CommonUI.TabPanelViewBase
    {
        public AutoFitStepUnaidedOldView()
        {
            this.InitializeComponent();
        }
    }
}
