/*
 * A WCF service contract for operations that span several managers, each keyed by the fitting
 * session id. Two methods turn a requested per-side instrument selection into a legal one, given
 * the chosen receivers and, for wireless, the communication channels. One selects instruments and
 * returns a session summary, and two report the sides to prescribe again after an audiogram or ACT
 * change.
 */
using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator
{
    /// <summary>
    /// Operations that span several business-logic managers (the members of its implementation in 201).
    /// </summary>
    [ServiceContract]
    public interface IBusinessLogicOrchestrator
    {
        [OperationContract]
        Sideable<InstrumentKey> GetLegalizedInstrumentSelection(string fittingSessionId, Sideable<InstrumentKey> instrumentSelection, Sideable<string> selectedReceivers);

        /// <summary>
        /// The wireless variant takes the per-side communication channels in addition to the
        /// receivers.
        /// </summary>
        [OperationContract]
        Sideable<InstrumentKey> GetLegalizedWirelessInstrumentSelection(string fittingSessionId, Sideable<InstrumentKey> instrumentSelection, Sideable<string> selectedCommunicationChannels, Sideable<string> selectedReceivers);

        [OperationContract]
        SessionSummary SelectInstrumentsAndGetSessionSummary(string fittingSessionId, Sideable<InstrumentKey> instrumentSelection);

        [OperationContract]
        StrictSide[] GetSidesToReprescribeDueToAudiogramChange(string fittingSessionId, string clientId, bool loadLatestAudiogram);

        [OperationContract]
        StrictSide[] GetSidesToReprescribeDueToActChange(string fittingSessionId);
    }
}
