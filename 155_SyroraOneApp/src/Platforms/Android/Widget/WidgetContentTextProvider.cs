/*
 * Turns a widget state into localized notification text by choosing a string key and resolving it
 * through the localizer.
 */
#nullable enable
#pragma warning disable CA1416 // Validate platform compatibility

using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;
using Syrora.OneApp.Platforms.Android.Widget.AppState;
using Microsoft.Extensions.DependencyInjection;
using WidgetConnectionState = Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data.WatchConnectionState;

namespace Syrora.OneApp.Platforms.Android.Widget;

public sealed class WidgetContentTextProvider : IWidgetContentTextProvider
{
    private readonly ILocalizer _localizer;

    public WidgetContentTextProvider(ILocalizer localizer)
    {
        _localizer = localizer;
    }

    public string GetContentText(WidgetState? widgetState)
    {
        // Cases are tried in order and the first match wins. A state reporting both Charging and
        // BluetoothOff therefore gets the Bluetooth-off text. A null state and a state matching
        // none of the listed statuses both get the disconnected text.
        var stringKey = widgetState switch
        {
            null => "AndroidForegroundService_Notification_HIsDisconnected",
            var _ when widgetState.AnyStatusIs(WidgetConnectionState.BluetoothOff) =>
                "AndroidForegroundService_Notification_BluetoothOff",
            var _ when widgetState.AnyStatusIs(WidgetConnectionState.FwUpgradeUnfinished) =>
                "AndroidForegroundService_Notification_FwUpdateUnfinished",
            var _ when widgetState.AnyStatusIs(WidgetConnectionState.Charging) => 
                "AndroidForegroundService_Notification_HIsCharging",
            var _ when widgetState.AnyStatusIs(WidgetConnectionState.Charged) =>
                "AndroidForegroundService_Notification_HIsCharged",
            _ => 
                "AndroidForegroundService_Notification_HIsDisconnected"
        };

        // The key goes to the localizer unchanged, so any fallback for a missing translation comes
        // from the localizer.
        return _localizer.GetString(stringKey);
    }
}
