/*
 * A MAUI vertical stack layout whose constructor builds its children from XAML markup.
 */
namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime;

public partial class WearingTimeLongPeriodView : Microsoft.Maui.Controls.VerticalStackLayout
{
    public WearingTimeLongPeriodView()
    {
        InitializeComponent();
    }
}
