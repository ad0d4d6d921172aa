/*
 * Builds the hearing aids details view, passing its view model to the base constructor and then
 * loading the XAML layout.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public partial class HearingAidsDetailsView
{
    public HearingAidsDetailsView(HearingAidsDetailsViewModel viewModel)
        : base(viewModel)
    {
        // Creates the controls declared in the XAML markup; this runs after the base constructor
        // has received the view model.
        InitializeComponent();
    }
}
