/*
 * Page whose view model is handed to the base page through the constructor before its XAML-defined
 * layout is built.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;

namespace Syrora.OneApp.Module.HearingFitness.UI.DailyGoal;

public partial class DailyGoalView : OneAppContentPage
{
    public DailyGoalView(DailyGoalViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
