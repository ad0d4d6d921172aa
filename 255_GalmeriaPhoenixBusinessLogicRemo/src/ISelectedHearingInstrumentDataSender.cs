/*
 * Contract for sending the selected hearing instruments' details, or a notice that they are
 * disconnecting, for a remote assistance id, with per-side values.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    public interface ISelectedHearingInstrumentDataSender
    {
        void SendSelectedInstrumentsDetails(
            string remoteAssistanceId,
            string fittingSessionId,
            SessionData sessionData,
            Sideable<InstrumentConnectionState> connectionState,
            Sideable<HearingInstrumentProgrammingState> visibleHearingInstrumentProgrammingState);

        /// <summary>
        /// Unlike the details call, this notice takes no fitting session id and no programming
        /// state.
        /// </summary>
        void SendSelectedInstrumentsDisconnectingNotification(
            string remoteAssistanceId,
            SessionData sessionData,
            Sideable<InstrumentConnectionState> connectionState);
    }
}
