/*
 * A settings page that hands its battery notification view model to the base page, then builds its
 * XAML-declared controls.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public partial class BatteryNotificationSettingsView : OneAppContentPage
{
    public BatteryNotificationSettingsView(BatteryNotificationSettingsViewModel batteryNotificationSettingsViewModel) : base(batteryNotificationSettingsViewModel)
    {
        // Without this call, the controls declared in the page's markup are never created.
        InitializeComponent();
    }
}
