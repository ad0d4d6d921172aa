/*
 * Asks the user how to proceed when a bonding-list backup fails during an upgrade, and returns the
 * answer as a task. GetBondingListBackupFailedDecision checks the session and detect ids against
 * the current context and refuses a second request while one is pending. It then pauses progress
 * and opens a Yes/No confirmation whose text comes from the status message builder. The button
 * callbacks complete the task and clear the shared completion source, which is what lets the next
 * request pass the pending check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    [Export("BondingListBackupHelper", typeof(UpgradeFlowDecisionMaker), IsSingleton = true)]
    public class BondingListBackupHelper : UpgradeFlowDecisionMaker
    {
        private readonly Lazy<IInstrumentFirmwareUpgradeSupport> instrumentFirmwareUpgradeSupport;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<Support.HiFirmwareUpgrade.IStatusMessagesBuilder> statusMessageBuilder;

        /// <summary>
        /// Non-null while a decision is pending: created in GetBondingListBackupFailedDecision and
        /// reset to null by either confirmation callback after it sets the result.
        /// </summary>
        private TaskCompletionSource<BondingListBackupFailHandling> bondingListBackupFailedTaskCompletionSource;

        [ImportingConstructor]
        public BondingListBackupHelper(Lazy<IInstrumentFirmwareUpgradeSupport> instrumentFirmwareUpgradeSupport,
            Lazy<IConfirmationService> confirmationService,
            Lazy<Support.HiFirmwareUpgrade.IStatusMessagesBuilder> statusMessageBuilder)
        {
            this.instrumentFirmwareUpgradeSupport = instrumentFirmwareUpgradeSupport;
            this.confirmationService = confirmationService;
            this.statusMessageBuilder = statusMessageBuilder;
        }

        public override Task<BondingListBackupFailHandling> GetBondingListBackupFailedDecision(string upgradeSessionId, string detectId, bool isAnyRechargeable)
        {   
            if (String.IsNullOrEmpty(upgradeSessionId))
            {
                throw new InvalidOperationException($"BondingListBackupHelper.GetBondingListBackupFailedDecision called with incorrect {nameof(upgradeSessionId)}. UpgradeSessionId is null or empty.");
            }

            if (String.IsNullOrEmpty(detectId))
            {
                throw new InvalidOperationException($"BondingListBackupHelper.GetBondingListBackupFailedDecision called with incorrect {nameof(detectId)}. DetectId is null or empty.");
            }

            // Both ids must match the upgrade context the UI currently shows; a stale session or
            // detection gets an exception instead of a prompt.
            if (!instrumentFirmwareUpgradeSupport.Value.IsContextCurrent(upgradeSessionId, detectId))
            {
                throw new InvalidOperationException($"BondingListBackupHelper.GetBondingListBackupFailedDecision with context that does not match current UI context");
            }

            // Only one decision may be outstanding; a second call before Yes or No is chosen
            // throws rather than replacing the first task.
            if (bondingListBackupFailedTaskCompletionSource != null)
            {
                throw new InvalidOperationException($"BondingListBackupHelper.GetBondingListBackupFailedDecision called while previous decision still not made.");
            }

            // Progress is paused before the confirmation is opened and unpaused once
            // RequestConfirmation returns.
            instrumentFirmwareUpgradeSupport.Value.PauseProgress();

            bondingListBackupFailedTaskCompletionSource = new TaskCompletionSource<BondingListBackupFailHandling>();
            // The task is taken before the window is shown, so the return value stays valid even
            // if a callback runs and nulls the field before this method returns.
            Task<BondingListBackupFailHandling> returnTask = bondingListBackupFailedTaskCompletionSource.Task;
            ShowBondingListBackupFailedDecisionWindow(isAnyRechargeable);

            instrumentFirmwareUpgradeSupport.Value.UnpauseProgress();

            return returnTask;
        }

        private void ShowBondingListBackupFailedDecisionWindow(bool isAnyRechargeable)
        {
            // In the builder's table the rechargeable variant has the same icon and header as the
            // plain one plus one more body text key.
            Support.HiFirmwareUpgrade.StatusType statusType = isAnyRechargeable ? Support.HiFirmwareUpgrade.StatusType.BackupBondingListErrorRechargeable :  Support.HiFirmwareUpgrade.StatusType.BackupBondingListError;
            // The message is built once; the label and description delegates passed below both
            // read from this same item.
            IUIDataItem statusMessage = this.statusMessageBuilder.Value.CreateStatusMessage(statusType);
            this.confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
            {
                { "Yes", () =>
                {
                    // Yes continues the upgrade; clearing the field afterwards reopens the
                    // pending-decision guard for the next failure.
                    this.bondingListBackupFailedTaskCompletionSource.SetResult(BondingListBackupFailHandling.ContinueUpgrade);
                    this.bondingListBackupFailedTaskCompletionSource = null;
                } },
                { "No", () =>
                {
                    // No stops the upgrade and likewise clears the pending state.
                    this.bondingListBackupFailedTaskCompletionSource.SetResult(BondingListBackupFailHandling.StopUpgrade);
                    this.bondingListBackupFailedTaskCompletionSource = null;
                } }
            }, () => statusMessage.Label, () => statusMessage.Description?.ToString()); // IUIDataItem.Description is an object (the builder sets the joined text)
        }
    }
}
