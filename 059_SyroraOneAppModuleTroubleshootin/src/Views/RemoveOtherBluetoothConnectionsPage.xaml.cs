/*
 * A MAUI page with ahead-of-time compiled markup, which takes its view model through the
 * constructor and hands it to the base page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RemoveOtherBluetoothConnectionsPage : OneAppContentPage
{
    public RemoveOtherBluetoothConnectionsPage(RemoveOtherBluetoothConnectionsViewModel viewModel) : base(viewModel)
    {
        // Builds the page's controls from its compiled XAML markup.
        InitializeComponent();
    }
}
