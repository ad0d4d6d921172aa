/*
 * Code-behind only: the base receives the view model, and InitializeComponent creates the page's
 * XAML content.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class ClearBluetoothCachePage : OneAppContentPage
{
    public ClearBluetoothCachePage(ClearBluetoothCacheViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
