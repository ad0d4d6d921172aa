/*
 * Logs hearing instrument status changes, either from a connection status event or with no
 * argument.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging;

public interface IRemoteAssistanceInstrumentsStatusLogger
{
    void LogHIStatusChange(ConnectionStatusChangedEvent connectionStatusChanged);
    void LogHIStatusChange();
}
