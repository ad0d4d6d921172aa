/*
 * Page whose view model comes through the constructor and goes to the base page before the XAML
 * content loads.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public sealed partial class UnpairedHearingAidsView : OneAppContentPage
{
    public UnpairedHearingAidsView(UnpairedHearingAidsViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
