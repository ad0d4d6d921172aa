/*
 * Page that passes its view model to the base page in its constructor, then builds its layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;
namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public partial class PairNewHearingAidsPage : OneAppContentPage
{
    public PairNewHearingAidsPage(PairNewHearingAidsViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has taken the view model.
        this.InitializeComponent();
    }
}
