/*
 * Code-behind for a XAML tab panel view whose constructor only loads the controls declared in its
 * markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepFinish
{
    /// <summary>
    /// Interaction logic for AutoFitStepFinishView.xaml
    /// </summary>
    public partial class AutoFitStepFinishView : TabPanelViewBase
    {
        public AutoFitStepFinishView()
        {
            this.InitializeComponent();
        }
    }
}
