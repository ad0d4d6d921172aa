/*
 * A content page whose constructor takes its view model, passes it to the base page, then builds
 * the layout declared in XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids.Android;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views.Android;

public partial class PairAgainHearingAidsToDevicePage : OneAppContentPage
{
    public PairAgainHearingAidsToDevicePage(PairAgainHearingAidsToDeviceViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has already received the view model.
        InitializeComponent();
    }
}
