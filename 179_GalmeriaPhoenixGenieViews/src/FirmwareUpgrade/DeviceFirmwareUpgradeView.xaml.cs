/*
 * Code-behind for a TabPanelViewBase view; the constructor loads its XAML-declared layout through
 * InitializeComponent.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade;

public partial class DeviceFirmwareUpgradeView : TabPanelViewBase
{
    public DeviceFirmwareUpgradeView() => InitializeComponent();
}
