/*
 * Code-behind for a XAML page; its constructor takes the view model and passes it to the base
 * page.
 */
namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

public partial class ConfirmHearingAidsPage : OneAppContentPage
{
    public ConfirmHearingAidsPage(ConfirmHearingAidsViewModel viewModel) : base(viewModel)
    {
        // Builds the XAML-declared content, after the base constructor has received the view
        // model.
        InitializeComponent();
    }
}
