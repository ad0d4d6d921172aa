/*
 * Decorator over IRemoteAssistanceCloudSessionCallbacks. ConnectCompleted, ConnectionStateChanged
 * and MessageSendRespondedWithError forward straight to the wrapped instance on the caller's
 * thread. NegotiatedVersionChanged is handled differently: it logs the event, resolves the fitting
 * session id that belongs to the remote assistance id, and queues the wrapped call as a priority
 * action under that session. The wrapped call therefore runs later, in the action queue's order.
 * If no usable session id is found, the event is logged and dropped. Every dependency is Lazy, so
 * the wrapped callbacks, queue and storage are resolved only on first use.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    internal class QueueingRemoteAssistanceCloudSessionCallbacks : IRemoteAssistanceCloudSessionCallbacks, ILoggable
    {
        /// <summary>
        /// The wrapped instance that does the real work. It is resolved only when a forwarded call
        /// or queued action first touches Value.
        /// </summary>
        private readonly Lazy<IRemoteAssistanceCloudSessionCallbacks> remoteAssistanceCloudSessionCallbacks;
        private readonly Lazy<IActionQueue> actionQueue;
        private readonly Lazy<IRemoteAssistanceStorage> remoteAssistanceStorage;

        public ILogging Logging { get; private set; }

        public QueueingRemoteAssistanceCloudSessionCallbacks(
            Lazy<IRemoteAssistanceCloudSessionCallbacks> remoteAssistanceCloudSessionCallbacks,
            Lazy<IActionQueue> actionQueue,
            Lazy<IRemoteAssistanceStorage> remoteAssistanceStorage,
            ILogging logging)
        {
            this.remoteAssistanceCloudSessionCallbacks = remoteAssistanceCloudSessionCallbacks;
            this.actionQueue = actionQueue;
            Logging = logging;
            this.remoteAssistanceStorage = remoteAssistanceStorage;
        }

        public void ConnectCompleted(string remoteAssistanceId, RemoteAssistanceConnectInfo connectCompleteInfo)
        {
            remoteAssistanceCloudSessionCallbacks.Value.ConnectCompleted(remoteAssistanceId, connectCompleteInfo);
        }

        public void ConnectionStateChanged(string remoteAssistanceId, RemoteAssistanceConnectionInfo connectionState)
        {
            remoteAssistanceCloudSessionCallbacks.Value.ConnectionStateChanged(remoteAssistanceId, connectionState);
        }

        public void NegotiatedVersionChanged(
            string remoteAssistanceId,
            RemoteAssistanceNegotiatedVersion negotiatedVersion)
        {
            string logmessage = FormattableString.Invariant($"Remote Assistance callback: event->{nameof(IRemoteAssistanceCloudSessionCallbacks)}.{nameof(NegotiatedVersionChanged)}");
            Logging.Log().Info(logmessage);

            if (TryFindSessionIdForRemoteAssistanceId(remoteAssistanceId, out string? fittingSessionId))
            {
                // The lambda captures remoteAssistanceId and negotiatedVersion. The wrapped
                // callback is resolved and invoked only when the queue runs the action, not at
                // this point. The ! operator is sound because the helper returns true only for a
                // non-empty id. The method name is passed as the action's last argument.
                actionQueue.Value.QueuePriorityAction(fittingSessionId!, () => this.remoteAssistanceCloudSessionCallbacks.Value.NegotiatedVersionChanged(remoteAssistanceId, negotiatedVersion), nameof(NegotiatedVersionChanged));
            }
        }

        public void MessageSendRespondedWithError(
            string remoteAssistanceId,
            SendMessageResponseErrorType errorType)
        {
            remoteAssistanceCloudSessionCallbacks.Value.MessageSendRespondedWithError(remoteAssistanceId, errorType);
        }

        private bool TryFindSessionIdForRemoteAssistanceId(string remoteAssistanceId, out string? fittingSessionId)
        {
            // Returns true only when storage finds an entry and the id is neither null nor empty.
            // IsNullOrEmpty is used here, so an id made only of spaces counts as found. The
            // wrapped callbacks check with IsNullOrWhiteSpace and would then return without
            // acting.
            if (!remoteAssistanceStorage.Value.TryFindFittingSessionIdByRemoteAssistanceId(remoteAssistanceId, out fittingSessionId) || string.IsNullOrEmpty(fittingSessionId))
            {
                Logging.Log().Info("Unable to get non-empty FittingSessionId for RemoteAssistanceId");
                return false;
            }

            return true;
        }
    }
}
