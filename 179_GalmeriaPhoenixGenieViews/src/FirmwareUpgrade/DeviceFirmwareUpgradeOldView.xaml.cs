/*
 * Code-behind for a TabPanelViewBase view; its constructor builds the layout declared in the
 * paired XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade;

public partial class DeviceFirmwareUpgradeOldView : TabPanelViewBase
{
    public DeviceFirmwareUpgradeOldView() => InitializeComponent();
}
