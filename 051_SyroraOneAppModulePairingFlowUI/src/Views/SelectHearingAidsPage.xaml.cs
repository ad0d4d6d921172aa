/*
 * Code-behind for the selection page: builds its XAML and hands the injected view model to the
 * base page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

public partial class SelectHearingAidsPage : OneAppContentPage
{
    public SelectHearingAidsPage(SelectHearingAidsViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
