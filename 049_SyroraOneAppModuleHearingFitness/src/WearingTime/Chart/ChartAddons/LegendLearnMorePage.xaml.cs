/*
 * Full-screen overlay page whose content is built from its XAML and whose view model is passed to
 * the overlay base.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartAddons;

public partial class LegendLearnMorePage : OneAppFullScreenOverlay
{
    public LegendLearnMorePage(LegendLearnMoreViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
