/*
 * Holds per-side hearing instrument programming state. It is updated through callbacks for
 * selection changes, connection status changes, connect completion, disconnect start and the
 * connection-OK event. The selection and connection callbacks also receive a fitting session ID.
 * Clear resets the state.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.InstrumentStatuses;

public interface IHearingInstrumentsProgrammingStateManager
{
    Sideable<HearingInstrumentProgrammingState> HearingInstrumentProgrammingState { get; }
    void OnSelectionChanged(Sideable<ConnectInfo> connectionInfo, string fittingSessionId);
    void OnConnectionStatusChanged(Sideable<ConnectInfo> connectionInfo, string fittingSessionId);
    void OnConnectCompleted();
    void OnDisconnectingStarted();
    void Clear();
    void OnRemoteAssistanceIsConnectionOkChangedEvent(RemoteAssistanceIsConnectionOkChangedEvent e);
}
