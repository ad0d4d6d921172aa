/*
 * Code-behind for a vertical stack layout whose content comes from paired XAML markup.
 */
namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime
{
    public partial class WearingTimeDayView : global::Microsoft.Maui.Controls.VerticalStackLayout
    {
        public WearingTimeDayView()
        {
            // Builds the elements declared in the XAML; without it the layout stays empty.
            InitializeComponent();
        }
    }
}
