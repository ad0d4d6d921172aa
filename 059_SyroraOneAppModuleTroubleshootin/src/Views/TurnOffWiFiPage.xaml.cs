/*
 * Code-behind for a page that passes its injected view model to the shared base page.
 */
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class TurnOffWiFiPage : Lib.UI.VisualLayer.Page.OneAppContentPage
{
    public TurnOffWiFiPage(TurnOffWiFiViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the paired XAML markup.
        InitializeComponent();
    }
}
