using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

#pragma warning disable CS1574

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    /// <summary>
    /// Start with one Start method, then call Upgrade, then CloseUpgradeSession.
    /// </summary>
    public interface IInstrumentFirmwareUpgradeSupport
    {
        void StartByDetecting(UpgradeCommunicationMedium medium);

        void StartWithConnected();

        /// <summary>
        /// Also handles a lost connection during the upgrade.
        /// </summary>
        void StartWithConnectedAndHandleConnectionLost();

        void StartWithDetected(Sideable<string> serials);

        /// <summary>
        /// Upgrades only the listed sides.
        /// </summary>
        void Upgrade(IReadOnlyCollection<StrictSide> sidesToUpdate);

        void CloseUpgradeSession();

        event EventHandler<InstrumentUpgradeAbortedEvent> InstrumentUpgradeAborted;

        event EventHandler<BondingListBackupFailedEvent> BondingListBackupFailed;

        event EventHandler<InstrumentUpgradeCloudCommunicationOccurredEvent> InstrumentUpgradeCloudCommunicationOccurred;

        event EventHandler<InstrumentUpgradeErrorEvent> InstrumentUpgradeError;

        /// <summary>
        /// Progress comes from IProgressTimers.
        /// </summary>
        event EventHandler<ProgressTimerEventArgs> InstrumentUpgradeProgressChanged;

        event EventHandler<InstrumentUpgradeSucceededEvent> InstrumentUpgradeSucceeded;

        /// <summary>
        /// Is raised when an instrument is detected or lost
        /// </summary>
        event EventHandler<InstrumentDetectionStatusChangedEvent> InstrumentDetectionStatusChanged;

        /// <summary>
        /// Is raised when an instrument (which is to be updated) is detected in the wrong side,
        /// so the instrument has to be moved from one side to the other.
        /// </summary>
        event EventHandler<InstrumentToUpdateDetectedOnWrongSideEvent> InstrumentDetectedOnWrongSide;

        /// <summary>
        /// Determines whether the specified upgrade and detect IDs are the actual ones.
        /// If those IDs are not actual, then the event should be discarded. Not doing so
        /// can result in a wrong proceeding and status for eventually running upgrades.
        /// </summary>
        /// <returns><c>true</c> if the context is the current one; otherwise, <c>false</c>.</returns>
        /// <param name="upgradeId">Upgrade identifier.</param>
        /// <param name="detectId">Detect identifier.</param>
        bool IsContextCurrent(string upgradeId, string detectId);

        /// <summary>
        /// Pauses the progress timer.
        /// </summary>
        void PauseProgress();

        /// <summary>
        /// Unpauses the progress timer.
        /// </summary>
        void UnpauseProgress();

        // Cancels all cloud requests.
        // This might be necessary, if the upload of instrument information is not completed
        // and need to step back to cancel fitting session without publishing data online.
        void CancelAllCloudRequests();
    }
}
