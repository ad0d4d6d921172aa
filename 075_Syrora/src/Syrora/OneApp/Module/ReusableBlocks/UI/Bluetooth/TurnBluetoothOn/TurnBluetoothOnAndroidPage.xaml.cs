/*
 * Android page that hands the shared Bluetooth view model to its base page.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Bluetooth.TurnBluetoothOn;

public partial class TurnBluetoothOnAndroidPage : OneAppContentPage
{
    public TurnBluetoothOnAndroidPage(TurnBluetoothOnViewModel androidViewModel)
        : base(androidViewModel)
    {
        // Builds the XAML layout once the base constructor has received the view model.
        InitializeComponent();
    }
}
