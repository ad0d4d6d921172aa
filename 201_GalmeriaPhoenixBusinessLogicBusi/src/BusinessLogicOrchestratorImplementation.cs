/*
 * Turns each fitting-session request into a fixed sequence of calls on lazily resolved managers,
 * then reads the resulting state back from them. Selection writes go to the instrument selection
 * manager first. Receiver acoustic options follow, and for wireless requests the communication
 * channel is set before both. The selection snapshot read afterwards is what callers get. The
 * represcription queries read the fitting mode from the session summary and the sides from the
 * selection snapshot, and return an empty array when no side needs recomputing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator {

    /// <summary>
    /// As a singleton export, one instance and its Lazy fields are shared by every importer. Each
    /// manager is resolved only on its first Value access.
    /// </summary>
    [Export("Implementation", new[] { typeof(IBusinessLogicOrchestrator) }, IsSingleton = true)]
    public class BusinessLogicOrchestratorImplementation : IBusinessLogicOrchestrator {
        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IDetectManagerBase<IQueueExclusivityContext, Task>> detectManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<ISessionManager> sessionManager;

        [ImportingConstructor]
        public BusinessLogicOrchestratorImplementation(
            [Instance("Implementation")] Lazy<IAcousticsManager> acousticsManager,
            [Instance("Implementation")] Lazy<IClinicalDataManager> clinicalDataManager,
            [Instance("Implementation")] Lazy<IDetectManagerBase<IQueueExclusivityContext, Task>> detectManager,
            [Instance("Implementation")] Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            [Instance("Implementation")] Lazy<ISessionManager> sessionManager) {
                this.acousticsManager = acousticsManager;
                this.clinicalDataManager = clinicalDataManager;
                this.detectManager = detectManager;
                this.instrumentSelectionManager = instrumentSelectionManager;
                this.sessionManager = sessionManager;
        }

        // Order matters here: instruments are selected before receiver options are set. The result
        // is read back from the manager afterwards rather than echoing instrumentSelection.
        public Sideable<InstrumentKey> GetLegalizedInstrumentSelection(string fittingSessionId, Sideable<InstrumentKey> instrumentSelection, Sideable<string> selectedReceivers) {

            instrumentSelectionManager.Value.SelectInstruments(fittingSessionId, instrumentSelection);

            // A receiver option is set once for each side that StrictSides yields. Any other side
            // keeps its current receiver option.
            foreach (var side in selectedReceivers.StrictSides()) {
                acousticsManager.Value.SetAcousticOption(fittingSessionId, side, new AcousticsManager.AcousticOption{
                    AcousticType = AcousticsManager.AcousticType.Receiver, Value = selectedReceivers.Value(side)
                });
            }

            return instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSessionId);
        }

        public Sideable<InstrumentKey> GetLegalizedWirelessInstrumentSelection(string fittingSessionId, Sideable<InstrumentKey> instrumentSelection, Sideable<string> selectedCommunicationChannels, Sideable<string> selectedReceivers) {

            // The channel is set before delegating, so it is already in place when the selection
            // and receivers are applied.
            detectManager.Value.SetCommunicationChannel(fittingSessionId, selectedCommunicationChannels);

            return GetLegalizedInstrumentSelection(fittingSessionId, instrumentSelection, selectedReceivers);
        }

        public SessionSummary SelectInstrumentsAndGetSessionSummary(string fittingSessionId, Sideable<InstrumentKey> instrumentSelection) {

            // Selecting first means the returned summary is read after the session manager sees
            // the new selection.
            instrumentSelectionManager.Value.SelectInstruments(fittingSessionId, instrumentSelection);

            return sessionManager.Value.GetSessionSummary(fittingSessionId);
        }


        // When loadLatestAudiogram is true, the audiogram is loaded before any check, so that side
        // effect happens even when the result is empty.
        public StrictSide[] GetSidesToReprescribeDueToAudiogramChange(string fittingSessionId, string clientId, bool loadLatestAudiogram) {

            if (loadLatestAudiogram) {
                sessionManager.Value.LoadLatestAudiogram(fittingSessionId, clientId);
            }

            var nullResult = Array.Empty<StrictSide>();

            var fittingMode = sessionManager.Value.GetSessionSummary(fittingSessionId).FittingMode;

            if (fittingMode != FittingMode.RealEar) {
                // Only adjust if is real ear, otherwise don't bother
                return nullResult;
            }

            var selectedSides = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSessionId);

            /* We should recalculate if:
             *     1. The in situ audiogram is not used, or
             *
             *     2. The in situ audiogram is missing or partial, and the
             *     instrument selection is not monaural.
             */
            bool shouldReprescribe;
            if (clinicalDataManager.Value.GetUseInSituAudiogramSetting(fittingSessionId)) {
                // XOR is true only when exactly one side is selected. Left only gives true ^ false
                // = true, both sides give false, and no sides also give false, so an empty
                // selection does not count as monaural.
                bool isMonaural = selectedSides.HasSide(StrictSide.Left) ^ selectedSides.HasSide(StrictSide.Right);
                var inSituAudiogram = clinicalDataManager.Value.GetInSituAudiogram(fittingSessionId);
                bool isMissingOrPartial = inSituAudiogram == null || !inSituAudiogram.HasBoth();
                // Example: in-situ is on, both sides are selected, and the in-situ audiogram
                // covers only the left ear, so isMissingOrPartial is true and isMonaural is false,
                // giving represcribe. A left-only selection with the same audiogram gives no
                // represcription.
                shouldReprescribe = isMissingOrPartial && !isMonaural;
            } else {
                // Not using in situ
                shouldReprescribe = true;
            }

            if (!shouldReprescribe) {
                return nullResult;
            }

            // Every selected side is returned, not only a side whose audiogram changed.
            return selectedSides.StrictSides().ToArray();
        }

        // There is no in-situ check here, unlike the audiogram case: any real-ear session
        // represcribes all selected sides, and other modes get an empty array.
        public StrictSide[] GetSidesToReprescribeDueToActChange(string fittingSessionId) {
            var fittingMode = sessionManager.Value.GetSessionSummary(fittingSessionId).FittingMode;

            if (fittingMode == FittingMode.RealEar) {
                var selectedSides = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSessionId);

                return selectedSides.StrictSides().ToArray();
            }

            return Array.Empty<StrictSide>();
        }

    }
}
