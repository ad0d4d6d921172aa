/*
 * Code-behind that builds the page from its XAML and passes the injected view model to the base
 * page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

public partial class PairWithHearingAidsPage : OneAppContentPage
{
    public PairWithHearingAidsPage(PairWithHearingAidsViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
