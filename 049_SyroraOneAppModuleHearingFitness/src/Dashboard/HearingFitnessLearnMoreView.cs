/*
 * Shows the hearing fitness learn-more content as a full-screen overlay, built from the view model
 * it is given.
 */
namespace Syrora.OneApp.Module.HearingFitness.UI.Dashboard;

using Core.Dashboard;
using Lib.UI.VisualLayer.Page;

public partial class HearingFitnessLearnMoreView : OneAppFullScreenOverlay
{
    public HearingFitnessLearnMoreView(HearingFitnessLearnMoreViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
