/*
 * Logs the keep-alive enabled state together with what triggered the event.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

namespace Syrora.OneApp.Module.HearingAids.Core.KeepAlive;

public interface IKeepAliveLogger
{
    void LogKeepAliveStateEvent(bool keepAliveEnabled, KeepAliveTriggeredBy keepAliveTriggeredBy);
}
