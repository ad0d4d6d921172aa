/*
 * Creates the dashboard page from its XAML markup and passes the injected view model to the shared
 * base page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingFitness.Core.Dashboard;

namespace Syrora.OneApp.Module.HearingFitness.UI.Dashboard;

public partial class HearingFitnessPage : OneAppContentPage
{
    public HearingFitnessPage(HearingFitnessViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor, then builds the controls declared in the XAML.
        InitializeComponent();
    }
}
