/*
 * Contract for logging a snapshot of the battery notification settings, tagged with what triggered
 * the log.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Logpoints;

public interface IBatteryNotificationsLogger
{
    Task LogBatteryNotificationsChangedEventAsync(BatteryNotificationsTriggeredBy batteryNotificationsTriggeredBy);
}
