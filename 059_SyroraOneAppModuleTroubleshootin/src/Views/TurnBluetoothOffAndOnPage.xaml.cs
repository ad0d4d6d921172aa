/*
 * A XAML-compiled MAUI page that passes its view model to the base page constructor, then builds
 * its markup.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TurnBluetoothOffAndOnPage : OneAppContentPage
{
    public TurnBluetoothOffAndOnPage(TurnBluetoothOffAndOnViewModel viewModel) : base(viewModel)
    {
        // Controls declared in the XAML exist only after this call.
        InitializeComponent();
    }
}
