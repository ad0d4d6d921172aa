/*
 * Implements the application's upgrade manager contract by delegating to the implementation
 * service, which takes a queue exclusivity context where the contract takes an upgrade session id.
 * DetectInUpgradeSession, both StartUpgradeSession methods and Upgrade wrap their call in a lambda
 * and hand it to the action queue under the upgrade session id. The remaining three methods call
 * the implementation directly on the caller's thread. Both dependencies are lazy, so neither is
 * resolved until the first call that needs it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// The application's face of the upgrade manager: each one-way operation is queued on the upgrade session's queue (one
    /// at a time per session) and runs there with the session's exclusivity context.
    /// </summary>
    [Export(typeof(IHiFirmwareUpgradeManager), IsSingleton = true)]
    internal class HiFirmwareUpgradeManagerWrapper : IHiFirmwareUpgradeManager
    {
        /// <summary>
        /// Resolved on the first Value access. The generic arguments replace the session id string
        /// with the queue's exclusivity context.
        /// </summary>
        private readonly Lazy<IHiFirmwareUpgradeManagerBase<IQueueExclusivityContext, Task>> service;
        private readonly Lazy<IActionQueue> actionQueue;

        [ImportingConstructor]
        public HiFirmwareUpgradeManagerWrapper([Instance("Implementation")] Lazy<IHiFirmwareUpgradeManagerBase<IQueueExclusivityContext, Task>> service, Lazy<IActionQueue> actionQueue)
        {
            this.service = service;
            this.actionQueue = actionQueue;
        }

        /// <summary>
        /// The context supplied by the queue takes the place of upgradeSessionId as the first
        /// argument.
        /// </summary>
        public Task DetectInUpgradeSession(string upgradeSessionId, string detectId, UpgradeCommunicationMedium medium, string applicationVersion)
            => Queue(upgradeSessionId, context => service.Value.DetectInUpgradeSession(context, detectId, medium, applicationVersion));

        /// <summary>
        /// Here the context goes in second place, after fittingSessionId, following the
        /// implementation's parameter order.
        /// </summary>
        public Task StartUpgradeSessionForConnected(string fittingSessionId, string upgradeSessionId, string detectId, UpgradeScope scope, bool isMediumHighSpeed, UpdateMode preferredUpdateMode, bool shouldHandleConnectionLost, bool allowDevelopmentPackages, StrictSide[] simulatedSides)
            => Queue(upgradeSessionId, context => service.Value.StartUpgradeSessionForConnected(fittingSessionId, context, detectId, scope, isMediumHighSpeed, preferredUpdateMode, shouldHandleConnectionLost, allowDevelopmentPackages, simulatedSides));

        public Task StartUpgradeSessionForDetected(string fittingSessionId, string upgradeSessionId, string detectId, UpgradeScope scope, bool isMediumHighSpeed, UpdateMode preferredUpdateMode, Sideable<string> serials, bool allowDevelopmentPackages, CancellationToken cancellationToken)
            => Queue(upgradeSessionId, context => service.Value.StartUpgradeSessionForDetected(fittingSessionId, context, detectId, scope, isMediumHighSpeed, preferredUpdateMode, serials, allowDevelopmentPackages, cancellationToken));

        public Task Upgrade(string upgradeSessionId, string detectId, IReadOnlyCollection<StrictSide> sidesToUpdate, UpgradeFlowDecisionMaker upgradeFlowDecisionMaker)
            => Queue(upgradeSessionId, context => service.Value.Upgrade(context, detectId, sidesToUpdate, upgradeFlowDecisionMaker));

        /// <summary>
        /// Not queued: this runs at once with the plain session ids, so it can run while a queued
        /// operation of the same session is still waiting.
        /// </summary>
        public void CloseUpgradeSession(string upgradeSessionId, string fittingSessionId, string detectId)
            => service.Value.CloseUpgradeSession(upgradeSessionId, fittingSessionId, detectId);

        /// <summary>
        /// queueContext is passed through as a string; no exclusivity context is involved.
        /// </summary>
        public void RetryRegisterUpgrade(string queueContext, string upgradeSessionId)
            => service.Value.RetryRegisterUpgrade(queueContext, upgradeSessionId);

        public void PushDemoFlexPackageToSession(string upgradeSessionId, string internalInstrumentModel)
            => service.Value.PushDemoFlexPackageToSession(upgradeSessionId, internalInstrumentModel);

        /// <summary>
        /// callerName is filled in by the compiler with the calling member's name, for example
        /// Upgrade, and is handed to the queue together with the action.
        /// </summary>
        private Task Queue(string upgradeSessionId, Func<IQueueExclusivityContext, Task> action, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            // The upgrade session id is the queue key, so actions queued under one id never share
            // it with another session's actions.
            actionQueue.Value.QueueYieldableAsyncAction(upgradeSessionId, action, callerName);
            // The returned task is already complete, so awaiting it tells the caller nothing about
            // when, or whether, the queued action ran.
            return Task.CompletedTask;
        }
    }
}
