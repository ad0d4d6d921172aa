/*
 * Tab panel view code-behind; its paired XAML supplies the whole layout.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepCalibration
{
    public partial class AutoFitStepCalibrationOldView : Galmeria.Phoenix.CommonUI.TabPanelViewBase
    {
        public AutoFitStepCalibrationOldView()
        {
            // Without this call, the elements declared in the XAML are never built.
            this.InitializeComponent();
        }
    }
}
