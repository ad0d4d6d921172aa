/*
 * Contract for logging hearing-aid events: battery notification settings, battery state changes,
 * keep-connection-alive state and tap call control state. Battery data arrives as model objects,
 * and the rest as flags and enums.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids;

public interface IHearingAidsEventLogger
{
    void LogBatteryNotificationEvent(BatteryNotificationsTriggeredBy triggeredBy, ToggleState toggle);

    void LogBatteryStateChangedEvent(BatteryStateChangedEventData batteryStateChangedEventData);

    void LogKeepConnectionAliveStateEvent(bool keepConnectionAliveEnabled, KeepAliveTriggeredBy keepAliveTriggeredBy);

    void LogTapCallControlStateEvent(bool compatibleEndUserDevice, TapCallControlState tapCallControlState);
}
