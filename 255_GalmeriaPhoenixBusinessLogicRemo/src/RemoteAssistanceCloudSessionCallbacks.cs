/*
 * Singleton that turns cloud session callbacks into event broker notifications for the fitting
 * session linked to a remote assistance id. Every callback first maps the remote assistance id to
 * a fitting session id through storage, and returns silently if none is found or the id is blank.
 * ConnectCompleted publishes a mapped result string. ConnectionStateChanged and
 * MessageSendRespondedWithError publish XML serializations. NegotiatedVersionChanged stores the
 * negotiated brands, publishes the version and, for a HAL update, records the HAL version and
 * opens the cloud channels. The stored AreCloudChannelsOpen flag is the shared state that limits
 * channel opening to the first negotiation per session.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using static Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.RemoteAssistanceParameters;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    [Export(new[] { typeof(IRemoteAssistanceCloudSessionCallbacks) }, IsSingleton = true)]
    internal class RemoteAssistanceCloudSessionCallbacks : IRemoteAssistanceCloudSessionCallbacks, ILoggable
    {
        // Dependencies are held as Lazy and resolved on first access through the private
        // properties below.
        private Lazy<IRemoteAssistanceStorage> remoteAssistanceManagerStorage;
        private readonly Lazy<IHalRemoteNegotiatedVersionProvider> halRemoteNegotiatedVersionProvider;
        private Lazy<IFittingEngineEventBroker> eventBroker;
        private Lazy<IRemoteAssistanceCloudTransport> remoteAssistanceCloudTransport;
        private Lazy<IRemoteAssistanceCloudTransportCancellableCallbacks> remoteAssistanceCloudTransportCallbacks;

        public ILogging Logging { get; private set; }

        private IRemoteAssistanceStorage RemoteAssistanceManagerStorage => this.remoteAssistanceManagerStorage.Value;

        private IFittingEngineEventBroker EventBroker => eventBroker.Value;

        private IRemoteAssistanceCloudTransport RemoteAssistanceCloudTransport => this.remoteAssistanceCloudTransport.Value;

        private IRemoteAssistanceCloudTransportCancellableCallbacks RemoteAssistanceCloudTransportCallbacks => this.remoteAssistanceCloudTransportCallbacks.Value;


        [ImportingConstructor]
        public RemoteAssistanceCloudSessionCallbacks(
            Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<IRemoteAssistanceCloudTransport> remoteAssistanceCloudTransport,
            Lazy<IRemoteAssistanceCloudTransportCancellableCallbacks> remoteAssistanceCloudTransportCallbacks,
            Lazy<IRemoteAssistanceStorage> remoteAssistanceManagerStorage,
            Lazy<IHalRemoteNegotiatedVersionProvider> halRemoteNegotiatedVersionProvider,
            [Instance(IsOptional = true)] ILogging<RemoteAssistanceCloudSessionCallbacks>? logging = null)
        {
            this.remoteAssistanceCloudTransport = remoteAssistanceCloudTransport;
            this.remoteAssistanceCloudTransportCallbacks = remoteAssistanceCloudTransportCallbacks;
            this.eventBroker = eventBroker;
            this.remoteAssistanceManagerStorage = remoteAssistanceManagerStorage;
            this.halRemoteNegotiatedVersionProvider = halRemoteNegotiatedVersionProvider;
            // Optional import. This stays null when the container supplies no logger.
            Logging = logging;
        }


        public void ConnectCompleted(string remoteAssistanceId, RemoteAssistanceConnectInfo connectCompleteInfo)
        {
            // An unknown id, or one mapped to a blank session id, ends the callback with no event
            // and no log entry.
            if (!this.RemoteAssistanceManagerStorage.TryFindFittingSessionIdByRemoteAssistanceId(remoteAssistanceId, out string? fittingSessionId) || string.IsNullOrWhiteSpace(fittingSessionId))
            {
                return;
            }

            // A failure is logged but not returned early. The mapped result is still published
            // below, so subscribers learn about failed connects too.
            if (connectCompleteInfo.Error != RemoteAssistanceConnectError.Success)
            {
                Logging.Log().Error($"RemoteAssistanceManager.ConnectCompleted {connectCompleteInfo.Error}: {connectCompleteInfo.AdditionalDataError}");
            }

            // Example: Error == ServerError maps to Busy, and the broker receives the string
            // "Busy".
            var executionResult = GetOperationResult(connectCompleteInfo);
            this.EventBroker.RemoteAssistanceConnectCompleted(fittingSessionId, executionResult.ToString());
        }

        public void ConnectionStateChanged(string remoteAssistanceId, RemoteAssistanceConnectionInfo connectionState)
        {
            if (!this.RemoteAssistanceManagerStorage.TryFindFittingSessionIdByRemoteAssistanceId(remoteAssistanceId, out string? fittingSessionId) || string.IsNullOrWhiteSpace(fittingSessionId))
            {
                return;
            }

            this.EventBroker.RemoteAssistanceConnectionStateChanged(fittingSessionId, connectionState.ToXmlString());
        }

        public void NegotiatedVersionChanged(
            string remoteAssistanceId,
            RemoteAssistanceNegotiatedVersion negotiatedVersion)
        {
            if (!this.RemoteAssistanceManagerStorage.TryFindFittingSessionIdByRemoteAssistanceId(remoteAssistanceId, out string? fittingSessionId) || string.IsNullOrWhiteSpace(fittingSessionId))
            {
                return;
            }

            // Write access is taken through a transaction. If it cannot be obtained, nothing is
            // stored or published for this negotiation.
            var success = this.RemoteAssistanceManagerStorage.TryFindRemoteAssistanceSessionForWrite(fittingSessionId, out var storageTransaction);

            if (!success)
            {
                return;
            }

            bool firstTimeNegotiation = false;

            // Commit happens inside the using block. Disposal follows whether or not Commit
            // succeeds.
            using (storageTransaction)
            {
                // A null brand list is stored as an empty array, so readers of the session never
                // see null here.
                storageTransaction.Session.HearingInstrumentBrands = negotiatedVersion.HearingInstrumentBrands?.ToArray() ?? Array.Empty<string>();
                // Read inside the same transaction. A false flag means this session has never
                // opened its cloud channels, which marks this call as the first negotiation.
                firstTimeNegotiation = !storageTransaction.Session.AreCloudChannelsOpen;
                storageTransaction.Commit();
            }

            Logging.Log().Debug($"RemoteAssistanceManager.NegotiatedVersionChanged " +
                                $"negotiatedVersion: {negotiatedVersion.Action}, " +
                                $"BL=[{negotiatedVersion.BLVersion}], HAL=[{negotiatedVersion.HALVersion}]");

            // Published for every negotiation action, not only HAL updates.
            this.EventBroker.RemoteAssistanceNegotiatedVersionChanged(fittingSessionId, negotiatedVersion.ToXmlString());

            // Only UpdateHalVersion records the HAL version and may open channels. Other actions
            // stop after publishing.
            if (negotiatedVersion.Action == VersionNegotiationAction.UpdateHalVersion)
            {
                halRemoteNegotiatedVersionProvider.Value.SetNegotiatedVersion(negotiatedVersion.HALVersion);

                if (firstTimeNegotiation)
                {
                    // Not awaited. The callback returns once OpenChannels reaches its first await,
                    // after the open requests start and the flag is committed.
                    this.OpenChannels(remoteAssistanceId, fittingSessionId);
                }
            }
        }

        public void MessageSendRespondedWithError(
            string remoteAssistanceId,
            SendMessageResponseErrorType errorType)
        {
            if (!this.RemoteAssistanceManagerStorage.TryFindFittingSessionIdByRemoteAssistanceId(remoteAssistanceId, out string? fittingSessionId) || string.IsNullOrWhiteSpace(fittingSessionId))
            {
                return;
            }

            // The error type is wrapped in a result object and sent to subscribers as XML.
            this.EventBroker.MessageWithWrongVersionReceived(fittingSessionId, new SendMessageResponseErrorResult(errorType).ToXmlString());
        }

        // Checks the flag again from a read snapshot and returns without opening anything if
        // another call has already marked the channels open.
        private async void OpenChannels(string remoteAssistanceId, string fittingSessionId)
        {
            IList<Task> taskList = null;

            if (this.RemoteAssistanceManagerStorage.FindRemoteAssistanceSessionForRead(fittingSessionId).AreCloudChannelsOpen)
            {
                return;
            }

            // Four named channels are opened with the cancellable transport callbacks. The
            // requests start here, before the flag is written.
            taskList = new[] { "ConnectionStatus", "TextMessages", "VisitStatus", "HearingInstrumentsInfo" }
                .Select(((string channelName) => this.RemoteAssistanceCloudTransport.OpenChannelAsync(remoteAssistanceId, channelName, this.RemoteAssistanceCloudTransportCallbacks))).ToList();

            // DetectedInstruments is opened through the overload without a callbacks argument,
            // giving five open tasks in total.
            taskList.Add(this.RemoteAssistanceCloudTransport.OpenChannelAsync(remoteAssistanceId, "DetectedInstruments"));

            // The flag is committed right after the requests start, before any completes. A later
            // negotiation therefore sees the channels as open.
            using (var storageTransaction = this.RemoteAssistanceManagerStorage.FindRemoteAssistanceSessionForWrite(fittingSessionId))
            {
                storageTransaction.Session.AreCloudChannelsOpen = true;
                storageTransaction.Commit();
            }


            // Completes when all five open tasks have completed.
            await Task.WhenAll(taskList);
        }

        // Only Success maps to Success, NoPermissionError to NotAllowed, ServerError to Busy, and
        // BlObsoleteVersion to Fail. Every other listed error and any unlisted value maps to
        // Error.
        private static RemoteAssistanceCloudOperationResult GetOperationResult(
            RemoteAssistanceConnectInfo connectInfo)
        {
            switch (connectInfo.Error)
            {
                case RemoteAssistanceConnectError.Success:
                    return RemoteAssistanceCloudOperationResult.Success;
                case RemoteAssistanceConnectError.BlMissingPolicyError:
                    return RemoteAssistanceCloudOperationResult.Error;
                case RemoteAssistanceConnectError.BlMissingOrWrongScopesError:
                    return RemoteAssistanceCloudOperationResult.Error;
                case RemoteAssistanceConnectError.BlInvalidTokenError:
                    return RemoteAssistanceCloudOperationResult.Error;
                case RemoteAssistanceConnectError.NoPermissionError:
                    return RemoteAssistanceCloudOperationResult.NotAllowed;
                case RemoteAssistanceConnectError.BlMissingIdTokenError:
                    return RemoteAssistanceCloudOperationResult.Error;
                case RemoteAssistanceConnectError.ServerError:
                    return RemoteAssistanceCloudOperationResult.Busy;
                case RemoteAssistanceConnectError.AuthFailed:
                    return RemoteAssistanceCloudOperationResult.Error;
                case RemoteAssistanceConnectError.BlObsoleteVersion:
                    return RemoteAssistanceCloudOperationResult.Fail;
                default:
                    return RemoteAssistanceCloudOperationResult.Error;
            }
        }
    }
}
