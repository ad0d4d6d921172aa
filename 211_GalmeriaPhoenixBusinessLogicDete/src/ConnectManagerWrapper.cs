/*
 * Turns the manager's context-taking connect and disconnect calls into calls keyed by the session
 * id. Each method captures its arguments in a lambda that takes an IQueueExclusivityContext, and
 * Queue hands that lambda to the action queue under the fitting session id. Retry, CanRetry,
 * GetConnectInfo, IsDataLeakage and ClearAutoConnectRecommended instead call the manager directly
 * with the plain id. Both dependencies are Lazy, so neither the manager nor the queue is resolved
 * until the first call that needs it.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// The application's face of the connect manager (212's IConnectManager had no implementation; its callers are the
    /// UI's connection module and command wrapper, 174's ConnectionModuleBase and smart-speaker handler): each one-way
    /// connect/disconnect is queued on the fitting session's queue and runs there on the manager with the session's
    /// exclusivity context; the calls the manager marks [SkipQueue] (and Retry, which takes the plain id) pass through.
    /// </summary>
    [Export(typeof(IConnectManager), IsSingleton = true)]
    internal class ConnectManagerWrapper : IConnectManager
    {
        /// <summary>
        /// The manager instance exported under the name "Implementation". Its connect and
        /// disconnect methods take the queue's exclusivity context in place of a session id and
        /// return a Task.
        /// </summary>
        private readonly Lazy<IConnectManagerBase<IQueueExclusivityContext, Task>> service;
        private readonly Lazy<IActionQueue> actionQueue;

        [ImportingConstructor]
        public ConnectManagerWrapper([Instance("Implementation")] Lazy<IConnectManagerBase<IQueueExclusivityContext, Task>> service, Lazy<IActionQueue> actionQueue)
        {
            this.service = service;
            this.actionQueue = actionQueue;
        }

        /// <summary>
        /// The arguments are captured by the lambda, so the manager sees the values given here
        /// whenever the queued action later runs.
        /// </summary>
        public void Connect(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying)
            => Queue(fittingSessionId, context => service.Value.Connect(context, medium, enableCoreDumpQuerying));

        public void Connect(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying, StrictSide sideToConnect)
            => Queue(fittingSessionId, context => service.Value.Connect(context, medium, enableCoreDumpQuerying, sideToConnect));

        public void ConnectToDetectedInstruments(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying)
            => Queue(fittingSessionId, context => service.Value.ConnectToDetectedInstruments(context, medium, enableCoreDumpQuerying));

        public void ConnectToSelectedInstruments(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying)
            => Queue(fittingSessionId, context => service.Value.ConnectToSelectedInstruments(context, medium, enableCoreDumpQuerying));

        /// <summary>
        /// The optional flags default to false and reach the manager unchanged inside the queued
        /// lambda.
        /// </summary>
        public void Disconnect(string fittingSessionId, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false)
            => Queue(fittingSessionId, context => service.Value.Disconnect(context, flushData, batteryProtectionMode, clearEndUserSettings));

        public void Disconnect(string fittingSessionId, StrictSide[] sides, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false)
            => Queue(fittingSessionId, context => service.Value.Disconnect(context, sides, flushData, batteryProtectionMode, clearEndUserSettings));

        public void DisconnectWithRevert(string fittingSessionId)
            => Queue(fittingSessionId, context => service.Value.DisconnectWithRevert(context));

        public void DisconnectMedium(string fittingSessionId)
            => Queue(fittingSessionId, context => service.Value.DisconnectMedium(context));

        /// <summary>
        /// Runs on the caller's thread, outside the session queue, unlike the connect and
        /// disconnect calls above.
        /// </summary>
        public void Retry(string fittingSessionId) => service.Value.Retry(fittingSessionId);

        public bool CanRetry(string fittingSessionId) => service.Value.CanRetry(fittingSessionId);

        public Sideable<ConnectInfo> GetConnectInfo(string fittingSessionId) => service.Value.GetConnectInfo(fittingSessionId);

        public bool IsDataLeakage(string fittingSessionId, bool isDemoFlex, string newSerialNumber)
            => service.Value.IsDataLeakage(fittingSessionId, isDemoFlex, newSerialNumber);

        // Takes the plain id: passes through
        public void ClearAutoConnectRecommended(string fittingSessionId) => service.Value.ClearAutoConnectRecommended(fittingSessionId);

        /// <summary>
        /// The compiler fills callerName with the calling member's name, e.g. "DisconnectMedium",
        /// and that name travels with the action into the queue. Callers never pass it.
        /// </summary>
        private void Queue(string fittingSessionId, Func<IQueueExclusivityContext, Task> action, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            // The queue receives the lambda itself, not its Task, so service.Value is resolved and
            // the manager is invoked only when the queue runs the action.
            actionQueue.Value.QueueYieldableAsyncAction(fittingSessionId, action, callerName);
        }
    }
}
