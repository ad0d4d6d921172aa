/*
 * iOS counterpart of the Android page, built on the same view model type and base page.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Bluetooth.TurnBluetoothOn;

public partial class TurnBluetoothOnIosPage : OneAppContentPage
{
    public TurnBluetoothOnIosPage(TurnBluetoothOnViewModel viewModel)
        : base(viewModel)
    {
        // Loads this page's own XAML markup, which is separate from the Android page's.
        InitializeComponent();
    }
}
