/*
 * Code-behind page that takes its view model through the constructor and hands it to the base
 * page.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

public partial class UnsupportedHearingAidsPage : OneAppContentPage
{
    public UnsupportedHearingAidsPage(UnsupportedHearingAidsViewModel viewModel) : base(viewModel)
    {
        // Loads the page's XAML-declared content after the base constructor has received the view
        // model.
        InitializeComponent();
    }
}
