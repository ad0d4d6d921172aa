/*
 * Code-behind for a XAML tab panel view; it adds no behaviour of its own.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepFinish
{
    /// <summary>
    /// Interaction logic for AutoFitStepFinishOldView.xaml
    /// </summary>
    public partial class AutoFitStepFinishOldView : TabPanelViewBase
    {
        public AutoFitStepFinishOldView()
        {
            // Without this call the view shows none of the elements declared in its XAML.
            this.InitializeComponent();
        }
    }
}
