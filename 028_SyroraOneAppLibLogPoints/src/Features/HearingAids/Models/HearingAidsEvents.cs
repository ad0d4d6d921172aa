/*
 * Defines the battery notification, battery state and keep-alive events. Each one passes its event
 * name and consent to a base event type and exposes read-only values set once in the constructor.
 * Enum arguments are stored as their member names. The ToggleState alias selects the Core type,
 * which the logger builds from the contracts type.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;
using ToggleState = Syrora.OneApp.Lib.LogPoints.Core.Features.HearingAids.Models.ToggleState;

namespace Syrora.OneApp.Lib.LogPoints.Features.HearingAids.Models;

/// <summary>
/// Event sent when the battery notification toggles changed or were reported, with all toggles as they stood.
/// </summary>
internal sealed class BatteryNotificationEvent : AnonymousDataEvent
{
    public BatteryNotificationEvent(IAnonymousConsentDefinition consentDefinition, BatteryNotificationsTriggeredBy triggeredBy, ToggleState toggle) :
        base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.BatteryNotification, consentDefinition)
    {
        // Stored as the enum member's name rather than its number.
        TriggeredBy = triggeredBy.ToString();
        Toggle = toggle;
    }

    public string TriggeredBy { get; }

    public ToggleState Toggle { get; }
}

/// <summary>
/// Event sent when the battery state of one hearing instrument changed.
/// </summary>
internal sealed class BatteryStateChangedEvent : AnonymousHiEvent
{
    /// <summary>
    /// The side is a parameter separate from data, so the caller decides which side the base event
    /// records.
    /// </summary>
    public BatteryStateChangedEvent(IAnonymousConsentDefinition consentDefinition, Side? side, BatteryStateChangedEventData data) :
        base(side, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.BatteryStateChanged, consentDefinition)
    {
        // BatteryLevel is always set, while the other battery values are nullable and passed on as
        // given.
        BatteryLevel = data.BatteryLevel;
        RemainCharge = data.RemainCharge;
        BatteryLow = data.BatteryLow;
        Discharging = data.Discharging;
        FastAvgCurrentDraw = data.FastAvgCurrentDraw;
        // The remaining time is sent as fractional minutes, so 1 hour 30 minutes becomes 90.0 and
        // 45 seconds becomes 0.75. A null time stays null.
        CalculatedRemainingTimeMinutes = data.CalculatedRemainingTime?.TotalMinutes;
    }

    public int BatteryLevel { get; }

    public int? RemainCharge { get; }

    public bool? BatteryLow { get; }

    public bool? Discharging { get; }

    public int? FastAvgCurrentDraw { get; }

    public double? CalculatedRemainingTimeMinutes { get; }
}

/// <summary>
/// Event sent when keeping the connection alive was switched or reported.
/// </summary>
internal sealed class KeepConnectionAliveStateEvent : AnonymousDataEvent
{
    public KeepConnectionAliveStateEvent(IAnonymousConsentDefinition consentDefinition, bool keepConnectionAliveEnabled, KeepAliveTriggeredBy triggeredBy) :
        base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.KeepConnectionAliveState, consentDefinition)
    {
        KeepConnectionAliveEnabled = keepConnectionAliveEnabled;
        TriggeredBy = triggeredBy.ToString();
    }

    public bool KeepConnectionAliveEnabled { get; }

    public string TriggeredBy { get; }
}
