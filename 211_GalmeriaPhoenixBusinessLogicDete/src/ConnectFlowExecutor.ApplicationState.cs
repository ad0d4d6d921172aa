namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.HalDataTypes;
    using Syrora.AudiologyService;

    /// <summary>
    /// The connect flow's application-state half: imports the instrument data after the HAL
    /// connection, legalises the session and resolves the binaural conflicts that remain.
    /// </summary>
    internal sealed partial class ConnectFlowExecutor
    {
        /// <summary>
        /// Set when the binaural conflict handling requested a cache invalidation in this flow.
        /// </summary>
        private bool cacheInvalidatedInFlow;

        /// <summary>
        /// Imports device data for the connected sides that chose the instrument, legalises the
        /// session, then lets the decision maker resolve program conflicts first and the other
        /// binaural conflicts after. Returns the conflicts the device-data import reported.
        /// </summary>
        private async Task<List<BinauralSettingsType>> UpdateApplicationStateAndResolveSettingsConflicts(
            SessionData sessionDataReadOnlyCopy,
            MediumConnectionSession mediumConnection,
            StrictSide[] successfullyConnectedSides,
            List<StrictSide> sidesThatUseInstrumentData,
            Sideable<DeviceData> readDeviceDataFromHi,
            IQueueExclusivityContext exclusivityContext,
            ConflictDecision conflictDecision,
            IConnectFlowDecisionMaker decisionMaker,
            CombinedResult conflictResolutionResult)
        {
            List<BinauralSettingsType> importDeviceDataConflicts;
            List<BinauralSettingsType> binauralConflicts;
            using (var tx = this.sessionStorage.GetSessionForWrite(exclusivityContext.Context))
            {
                this.OptionalUpdatesToApplicationState(mediumConnection, tx.Session, successfullyConnectedSides, readDeviceDataFromHi, conflictDecision, out importDeviceDataConflicts);
                binauralConflicts = this.LegalizeSessionData(tx.Session, importDeviceDataConflicts).BinauralConflicts.Distinct().ToList();
                tx.Commit();
            }

            if (binauralConflicts.Any())
            {
                var programConflicts = binauralConflicts.Where(c => c == BinauralSettingsType.ProgramsAssignment).ToArray();
                var otherConflicts = binauralConflicts.Except(programConflicts).ToList();
                conflictResolutionResult.Results ??= new List<ConflictExecutionResult>();
                await this.HandleBinauralConflicts(exclusivityContext, decisionMaker, conflictResolutionResult.Results, otherConflicts, programConflicts, importDeviceDataConflicts).ConfigureAwait(false);
                this.cacheInvalidatedInFlow = true;
            }

            return importDeviceDataConflicts;
        }

        /// <summary>
        /// The committed session replaces the cached one when this flow invalidated the cache;
        /// the session then counts as not saved to its file.
        /// </summary>
        private void SaveToFileIfCacheInvalidated(IConnectivitySessionDataTransaction tx)
        {
            if (!this.cacheInvalidatedInFlow)
            {
                return;
            }

            this.cacheInvalidatedInFlow = false;
            this.Log().Debug("Cache invalidated during connect of session " + tx.FittingSessionId);
        }

        /// <summary>
        /// True when every given side is among the connected sides.
        /// </summary>
        private static bool IsSideConnected(StrictSide[] successfullyConnectedSides, params StrictSide[] sides)
        {
            return sides.All(successfullyConnectedSides.Contains);
        }
    }
}
