/*
 * Code-behind for the restart page: builds its XAML and passes the injected view model to the base
 * page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

public partial class RestartHearingAidsPage : OneAppContentPage
{
    public RestartHearingAidsPage(RestartHearingAidsViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
