/*
 * Code-behind for the current tab panel view, laid out entirely in its paired XAML.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepCalibration
{
    public partial class AutoFitStepCalibrationView : Galmeria.Phoenix.CommonUI.TabPanelViewBase
    {
        public AutoFitStepCalibrationView()
        {
            // Builds the XAML-declared elements; skipping it leaves the view empty.
            this.InitializeComponent();
        }
    }
}
