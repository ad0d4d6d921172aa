/*
 * Builds a screen-entrance analytics event from the runtime types of the current and previous
 * screens, plus a counter supplied by the caller. Names come from Type.Name. IDs come from
 * Type.FullName with the OneAppNamespace text removed, so an ID keeps the rest of the namespace
 * path. The previous screen is optional: when it is null, both previous-screen properties are
 * null.
 */
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.UI.Models;

[GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
        Purpose = "App performance monitoring",
        ValidFrom = "23H1")]
internal sealed class ScreenEntranceEvent : AnonymousDataEvent
{
    public ScreenEntranceEvent(IAnonymousConsentDefinition consentDefinition, Type currentScreenType, Type? previousScreenType, int screenEntranceCounter) : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.ScreenEntrance, consentDefinition)
    {
        ScreenName = currentScreenType.Name;
        // Replace removes every occurrence of OneAppNamespace anywhere in the full name, not only
        // at its start. For example, a full name of that namespace followed by
        // Module.PairingFlow.Views.XView becomes Module.PairingFlow.Views.XView.
        ScreenId = currentScreenType.FullName.Replace(OneAppNamespace, "");
        // The counter is stored as given. Incrementing and resetting it are left to the caller.
        ScreenEntranceCounter = screenEntranceCounter;

        PreviousScreenName = previousScreenType?.Name;
        // Both null-conditional steps make a missing previous type, or one without a FullName,
        // give a null ID rather than throwing.
        PreviousScreenId = previousScreenType?.FullName?.Replace(OneAppNamespace, "");
    }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
            Purpose = "Name of the displayed",
            ValidFrom = "23H1",
            Comment = "i.e.: TurnBluetoothOnView")]
    public string ScreenName { get; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
            Purpose = "ID of the displayed screen. Fixed, unique value assigned to each screen. Created from namaspace and view type name",
            ValidFrom = "23H1",
            Comment = "i.e.: Module.PairingFlow.Ios.Views.TurnBluetoothOn.TurnBluetoothOnView")]
    public string ScreenId { get; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
            Purpose = "Counter, increases with successively displayed screens",
            ValidFrom = "23H1",
            Comment = "The value is reset each time the application is restarted")]
    public int ScreenEntranceCounter { get; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
            Purpose = "Name of the previously displayed screen",
            ValidFrom = "23H1",
            Comment = "i.e.: BluetoothPermissionView")]
    public string? PreviousScreenName { get; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
            Purpose = "ID of the previously displayed screen. Fixed, unique value assigned to each screen. Created from namaspace and view type name",
            ValidFrom = "23H1",
            Comment = "i.e.: Module.PairingFlow.Ios.Views.BluetoothPermission.BluetoothPermissionView")]
    public string? PreviousScreenId { get; }
}
