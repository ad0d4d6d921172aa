/*
 * Copies the settings of one session held in session storage into another, and answers questions
 * about such a copy. TransferSettings reads the source, opens a write transaction on the target,
 * lets the engine write into it, commits, and only then raises TransferSettingsCompleted on the
 * event broker. IsTransferSettingsValid runs its checks in a fixed order and returns the status of
 * the first one that fails. The other queries only read both sessions and hand them to the engine
 * or to the noise-suppression provider. The three Lazy collaborators are created on their first
 * .Value.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsManager
{
    /// <summary>
    /// Transfers the settings of a source fitting session to a target session (the new instruments)
    /// through the transfer settings engine, on the sessions kept in the session storage.
    /// </summary>
    [Export(typeof(ITransferSettingsManager), IsSingleton = true)]
    public class TransferSettingsManager : ITransferSettingsManager
    {
        private readonly ISessionStorage sessionStorage;
        /// <summary>
        /// Lazy, like the next two fields: each is created on its first .Value, so building this
        /// singleton does not build them.
        /// </summary>
        private readonly Lazy<ITransferSettingsEngine> transferSettingsEngine;
        private readonly Lazy<IRationaleAvailabilityChecker> rationaleAvailabilityChecker;
        private readonly Lazy<INoiseSuppressionVersionCompatibilityProvider> noiseSuppressionVersionCompatibilityProvider;
        private readonly IFittingEngineEventBroker fittingEngineEventBroker;

        [ImportingConstructor]
        public TransferSettingsManager(
            ISessionStorage sessionStorage,
            Lazy<ITransferSettingsEngine> transferSettingsEngine,
            Lazy<IRationaleAvailabilityChecker> rationaleAvailabilityChecker,
            Lazy<INoiseSuppressionVersionCompatibilityProvider> noiseSuppressionVersionCompatibilityProvider,
            IFittingEngineEventBroker fittingEngineEventBroker)
        {
            this.sessionStorage = sessionStorage;
            this.transferSettingsEngine = transferSettingsEngine;
            this.rationaleAvailabilityChecker = rationaleAvailabilityChecker;
            this.noiseSuppressionVersionCompatibilityProvider = noiseSuppressionVersionCompatibilityProvider;
            this.fittingEngineEventBroker = fittingEngineEventBroker;
        }

        /// <summary>
        /// If the engine or the commit throws, the using block disposes the uncommitted transaction
        /// and no completion event is raised.
        /// </summary>
        public void TransferSettings(string sourceSessionId, string targetSessionId, StrictSide? crosTransmitterSelectionSide, string[] configurationFileNames)
        {
            var sourceSessionData = sessionStorage.GetSessionForRead(sourceSessionId);
            using (var transaction = sessionStorage.GetSessionForWrite(targetSessionId))
            {
                transferSettingsEngine.Value.TransferSettings(sourceSessionData, transaction.Session, crosTransmitterSelectionSide, configurationFileNames);
                // Set on the target before Commit, so the committed session carries IsSaved =
                // false.
                transaction.Session.IsSaved = false;
                transaction.Commit();
            }

            // Runs after the using block has closed, so the transaction is already committed and
            // disposed when listeners hear of it.
            fittingEngineEventBroker.TransferSettingsCompleted(targetSessionId, null);
        }

        public TransferSettingsValidationStatus IsTransferSettingsValid(string sourceSessionId, string targetSessionId)
        {
            var sourceSessionData = sessionStorage.GetSessionForRead(sourceSessionId);
            // The null-conditional covers both a missing session and a session without an
            // instrument selection; either one gives NoSourceSession.
            if (sourceSessionData?.InstrumentSelection == null)
            {
                return TransferSettingsValidationStatus.NoSourceSession;
            }

            var targetSessionData = sessionStorage.GetSessionForRead(targetSessionId);
            if (targetSessionData?.InstrumentSelection == null)
            {
                return TransferSettingsValidationStatus.NoTargetSession;
            }

            // Every side of the target takes its settings from the same side of the source.
            if (targetSessionData.InstrumentSelection.StrictSides().Any(side => !sourceSessionData.InstrumentSelection.HasSide(side)))
            {
                // Example: a source with left and right and a target with right only passes; a
                // target with left while the source has right only returns this status.
                return TransferSettingsValidationStatus.TransferSidesIncompatibility;
            }

            // The target's programs are prescribed with the rationale of the source's master program.
            var sourceRationale = rationaleAvailabilityChecker.Value.GetProgramRationaleName(sourceSessionData.InstrumentSelection.AsEnumerable().First(), ProgramId.MasterProgram);
            // The rationale comes from the source's first instrument selection only; one target
            // instrument whose available rationales lack it is enough to fail.
            if (targetSessionData.InstrumentSelection.AsEnumerable().Any(selection => !rationaleAvailabilityChecker.Value.GetAvailableInstrumentRationales(selection.InstrumentKey).Contains(sourceRationale)))
            {
                return TransferSettingsValidationStatus.RationaleNotAvailable;
            }

            return TransferSettingsValidationStatus.IsValid;
        }

        public TransferSettingsResult GetTransferSettingsResult(string sourceSessionId, string targetSessionId, string[] configurationFileNames)
        {
            // ToArray materializes the features once, so the two Where passes below walk the same
            // results instead of enumerating the engine's sequence twice.
            var features = transferSettingsEngine.Value.GetTransferredSettings(
                sessionStorage.GetSessionForRead(sourceSessionId),
                sessionStorage.GetSessionForRead(targetSessionId),
                configurationFileNames).Features.ToArray();

            // By its IsTransferred flag, each feature lands in exactly one of the two arrays.
            return new TransferSettingsResult
            {
                TransferredFeatures = features.Where(feature => feature.IsTransferred).Select(ToManagerResult).ToArray(),
                NotTransferredFeatures = features.Where(feature => !feature.IsTransferred).Select(ToManagerResult).ToArray(),
            };
        }

        public NoiseSuppressionVariantClassification? GetNoiseSuppressionCase(string sourceSessionId, string targetSessionId)
        {
            // The out classification is returned only when the provider reports the versions
            // compatible; otherwise the result is null, whatever was written to it.
            return noiseSuppressionVersionCompatibilityProvider.Value.AreNoiseSuppressionVersionsCompatible(
                sessionStorage.GetSessionForRead(sourceSessionId),
                sessionStorage.GetSessionForRead(targetSessionId),
                out var commonClassification)
                ? commonClassification
                : null;
        }

        /// <summary>
        /// The target session as the transfer left it (the conflict handling takes it as the chosen settings).
        /// </summary>
        public object GetTransferSettingsDecisionResult(string targetSessionId)
        {
            return sessionStorage.GetSessionForRead(targetSessionId);
        }

        public Setting[] GetNotTransferableSettings(string sourceSessionId, string targetSessionId)
        {
            return transferSettingsEngine.Value.GetNotTransferableSettings(
                sessionStorage.GetSessionForRead(sourceSessionId),
                sessionStorage.GetSessionForRead(targetSessionId));
        }

        private static SingleFeatureTransferResult ToManagerResult(TransferSettingsEngine.SingleFeatureTransferResult feature)
        {
            // IsTransferred is not copied, because the result array an item sits in already
            // carries it.
            return new SingleFeatureTransferResult { Setting = feature.Setting, TransferredTrimmerPaths = feature.TransferredTrimmerPaths };
        }
    }
}
