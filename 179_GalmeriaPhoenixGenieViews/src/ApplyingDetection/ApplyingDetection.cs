/*
 * Applies a detected pair of instruments to the fitting session while keeping the earlier per-side
 * configuration where it still fits. ApplyDetectedInstruments opens a temporary backup session and
 * reads the previous selection through it. It then selects the detected instruments in the fitting
 * session and asks the instrument selection manager, per side, whether the old and new selections
 * are compatible and how their release packages compare. Where both checks allow it, the side's
 * configuration is copied back from the backup before the backup session is closed.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.CrossCutting.TemporarySession;

namespace Galmeria.Phoenix.GenieViews.ApplyingDetection
{
    /// <summary>
    /// Not a singleton, so each import receives its own instance.
    /// </summary>
    [Export(typeof(IApplyingDetection), IsSingleton = false)]
    public class ApplyingDetection : IApplyingDetection
    {
        /// <summary>
        /// Every dependency is resolved only on the first access to its Value.
        /// </summary>
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;

        [ImportingConstructor]
        public ApplyingDetection(
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IPhoenixStringResolver> stringResolver)
        {
            this.temporarySessionManager = temporarySessionManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.transferSettingsSourceSession = transferSettingsSourceSession;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.stringResolver = stringResolver;
        }

        /// <summary>
        /// Takes a left/right pair, where either side may be null when nothing was detected on it.
        /// </summary>
        public void ApplyDetectedInstruments(Sideable<InstrumentKey> instrumentsFromDetection)
        {
            // With nothing detected on either side, it returns before any temporary session is
            // opened, so there is nothing to close.
            if (instrumentsFromDetection.Left == null && instrumentsFromDetection.Right == null)
            {
                return;
            }

            // The backup session must be opened before SelectInstruments changes the fitting
            // session.
            TemporarySessionId backupInstrumentSelectionSessionId = temporarySessionManager.Value.StartTemporarySession(GenieTemporarySessionOwner.InstrumentSelectionBackup, false, null);
            // The previous selection is read through the backup session id, not the fitting
            // session id.
            Sideable<InstrumentKey> previouslySelectedInstruments = instrumentSelectionManager.Value.SyncedOnQueueQueryGetInstrumentSelection(backupInstrumentSelectionSessionId.SessionId);

            // This call comes before the new selection is made, so the transfer-settings sessions
            // are updated while the previous selection is still current.
            transferSettingsSourceSession.Value.UpdateTemporarySessionsStoringPreviousSelection();
            this.selectionSupport.Value.SelectInstruments(this.fittingSupport.Value.SessionId, instrumentsFromDetection);

            // The result is one flag per side, from comparing the new selection against the old
            // one.
            Sideable<bool> compatibleSelection = instrumentSelectionManager.Value.AreSelectionsCompatible(instrumentsFromDetection, previouslySelectedInstruments, false);

            Sideable<bool> hasHigherOrEqualReleasePackageVersion = instrumentSelectionManager.Value.HasHigherOrEqualReleasePackageVersion(previouslySelectedInstruments, instrumentsFromDetection);

            // Visits each strict side and acts only on sides where detection produced an
            // instrument id.
            foreach (StrictSide strictSide in StrictSides.Both)
            {
                if (instrumentsFromDetection.Value(strictSide)?.InstrumentId != null)
                {
                    // A side's configuration is copied from the backup only when it had an
                    // instrument before, that instrument is compatible with the new one, and the
                    // release-package check returned false for it.
                    if (previouslySelectedInstruments.Value(strictSide)?.InstrumentId != null &&
                       compatibleSelection.Value(strictSide) && !hasHigherOrEqualReleasePackageVersion.Value(strictSide))
                    {
                        instrumentSelectionManager.Value.CopyInstrumentConfiguration(backupInstrumentSelectionSessionId.SessionId, this.fittingSupport.Value.SessionId, strictSide);
                    }
                }
            }

            // The backup session is closed once copying is finished.
            temporarySessionManager.Value.CloseTemporarySession(backupInstrumentSelectionSessionId);
        }
    }
}
