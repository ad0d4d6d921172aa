/*
 * Runs the remote assistance operations for a fitting session as a singleton: it connects a
 * fitting session to a cloud remote assistance session, sends messages over named cloud channels,
 * disconnects, and reports outcomes as XML strings through the event broker. A fitting session id
 * is mapped to a remote assistance id in the remote assistance storage, and most operations start
 * by looking up that mapping, then either return silently or throw when it is absent. Connect must
 * run first, because it records the id in both the session data and the remote assistance storage
 * before opening the cloud session. Every dependency is held as a Lazy value and is only resolved
 * when an operation needs it. Results come back as broker events or log entries rather than as
 * return values.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    using System;
    using System.Threading.Tasks;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.EventBroker;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConsentService;
    using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConsentService.Contracts;
    using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Login;
    using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer;
    using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer.Contracts;
    using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SupportedVersions;
    using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.VideoControl;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.RemoteAssistance.CloudSessionInterface;
    using Galmeria.RemoteAssistance.CloudTransportInterface;
    using Galmeria.RemoteAssistance.IdentityClientInterface;

    /// <summary>
    /// the RemoteAssistanceManager class
    /// </summary>
    [Galmeria.Phoenix.Composition.Export("Implementation", new Type[] { typeof(IRemoteAssistanceManager) }, IsSingleton = true)]
    public class RemoteAssistanceManager : IRemoteAssistanceManager, ILoggable
    {
#pragma warning disable RCS1213
        private readonly Lazy<ISessionStorage> sessionStorage;

        private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;

        private readonly Lazy<Configuration.IConfigurationProvider> configurationHelper;

        private readonly Lazy<Syrora.MpConfig.IQueryVariabilityModel> queryVariabilityModel;

        private readonly Lazy<ISupportedVersionsResolver> supportedVersionsResolver;

        private readonly Lazy<ILoginDelegate> loginDelegate;

        private readonly Lazy<IOneCustomerClient> oneCustomerClient;

        private readonly Lazy<IConsentServiceClient> consentServiceClient;

        private readonly Lazy<IIdentityProvider> identityProvider;

        private Lazy<IRemoteAssistanceStorage> remoteAssistanceManagerStorage;


        private readonly Lazy<IRemoteAssistanceCloudSession> remoteAssistanceCloudSession;

        private readonly Lazy<IRemoteAssistanceCloudTransport> remoteAssistanceCloudTransport;

        private Lazy<IRemoteAssistanceCloudConfiguration> remoteAssistanceCloudConfiguration;

        private readonly Lazy<IRemoteAssistanceCloudSessionConfiguration> remoteAssistanceCloudSessionConfiguration;

        private readonly Lazy<ISelectedHearingInstrumentDataSender> selectedHearingInstrumentDataSender;

        private Lazy<IFittingEngineEventBroker> eventBroker;

        // Holds the optional callbacks passed to the constructor, wrapped together with the action
        // queue and the remote assistance storage; this wrapper, not the raw callbacks, is handed
        // to the cloud session on connect.
        private QueueingRemoteAssistanceCloudSessionCallbacks remoteAssistanceCloudSessionCallbacks;

        private readonly Lazy<IFittingManagerFacade> halFittingManager;

        // Evaluated on the first call of IsRemoteAssistanceAvailable and cached for the manager's
        // lifetime, so a variant change after that first read is not picked up.
        private readonly Lazy<bool> isRemoteAssistanceAvailable;
#pragma warning restore RCS1213

        // Only stores the Lazy dependencies, so no dependency is created during construction; the
        // callbacks argument is not kept as given but wrapped in the queueing callbacks below.
        [Galmeria.Phoenix.Composition.ImportingConstructor]
        public RemoteAssistanceManager(
            Lazy<IRemoteAssistanceCloudConfiguration> remoteAssistanceCloudConfiguration,
            Lazy<IRemoteAssistanceCloudTransport> remoteAssistanceCloudTransport,
            Lazy<IRemoteAssistanceCloudSession> remoteAssistanceCloudSession,
            Lazy<IRemoteAssistanceCloudSessionCallbacks>? remoteAssistanceCloudSessionCallbacks,
            Lazy<IRemoteAssistanceStorage> remoteAssistanceManagerStorage,
            Lazy<Configuration.IConfigurationProvider> configurationHelper,
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IMediumConnectionStorage> mediumConnectionStorage,
            Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<ISupportedVersionsResolver> supportedVersionsResolver,
            Lazy<ILoginDelegate> loginDelegate,
            Lazy<IOneCustomerClient> oneCustomerClient,
            Lazy<IConsentServiceClient> consentServiceClient,
            Lazy<ActionQueue.IActionQueue> actionQueue,
            Lazy<IFittingManagerFacade> halFittingManager,
            Lazy<Syrora.MpConfig.IQueryVariabilityModel> queryVariabilityModel,
            Lazy<IIdentityProvider> identityProvider,
            Lazy<Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ISelectedHearingInstrumentDataSender> selectedHearingInstrumentDataSender,
            Lazy<IRemoteAssistanceCloudSessionConfiguration> remoteAssistanceCloudSessionConfiguration,
            [Galmeria.Phoenix.Composition.Instance(IsOptional = true)]Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<RemoteAssistanceManager>? logging = null)
        {
            this.remoteAssistanceCloudConfiguration = remoteAssistanceCloudConfiguration;
            this.remoteAssistanceCloudTransport = remoteAssistanceCloudTransport;
            this.remoteAssistanceCloudSession = remoteAssistanceCloudSession;
            this.remoteAssistanceManagerStorage = remoteAssistanceManagerStorage;
            this.configurationHelper = configurationHelper;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.eventBroker = eventBroker;
            this.supportedVersionsResolver = supportedVersionsResolver;
            this.loginDelegate = loginDelegate;
            this.oneCustomerClient = oneCustomerClient;
            this.consentServiceClient = consentServiceClient;
            this.halFittingManager = halFittingManager;
            this.queryVariabilityModel = queryVariabilityModel;
            this.identityProvider = identityProvider;
            this.selectedHearingInstrumentDataSender = selectedHearingInstrumentDataSender;
            this.remoteAssistanceCloudSessionConfiguration = remoteAssistanceCloudSessionConfiguration;

            // The callbacks argument is nullable because the import may supply none; the wrapper
            // gets its own logger created from this manager's logging.
            this.remoteAssistanceCloudSessionCallbacks = new QueueingRemoteAssistanceCloudSessionCallbacks(
                remoteAssistanceCloudSessionCallbacks,
                actionQueue,
                remoteAssistanceManagerStorage,
                this.Log().CreateLogging<QueueingRemoteAssistanceCloudSessionCallbacks>());

            // True only when the variant equals the available value ignoring case; for example a
            // variant of "fsvm.remoteassistance.available" still counts as available, while any
            // other value yields false.
            this.isRemoteAssistanceAvailable = new Lazy<bool>(
                () => this.queryVariabilityModel.Value
                .GetVariant("FSVM.RemoteAssistance")
                .Equals("FSVM.RemoteAssistance.Available", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <inheritdoc/>
        public ILogging Logging { get; private set; }

        // Resolves the lazy storage on first access, and later accesses reuse the same instance;
        // the two properties below work the same way.
        private IRemoteAssistanceStorage RemoteAssistanceManagerStorage => this.remoteAssistanceManagerStorage.Value;

        private IRemoteAssistanceCloudTransport RemoteAssistanceCloudTransport => this.remoteAssistanceCloudTransport.Value;

        private IFittingEngineEventBroker EventBroker => this.eventBroker.Value;

        /// <inheritdoc/>
        public bool IsRemoteAssistanceAvailable()
        {
            return this.isRemoteAssistanceAvailable.Value;
        }

        /// <inheritdoc/>
        public async void UpdateConfiguration(Guid requestId)
        {
            try
            {
                // Both branches raise the same broker event keyed by requestId, with true on
                // success and false on any exception, so a caller waiting on that id gets a reply
                // either way.
                await this.configurationHelper.Value.UpdateConfiguration();
                this.EventBroker.RemoteAssistanceConfigurationUpdated(new RemoteAssistanceUpdateConfigurationCompleted(requestId, true).ToXmlString());
            }
            catch (Exception ex)
            {
                this.Log().Error("Update remote assistance configuration failed.", ex);
                this.EventBroker.RemoteAssistanceConfigurationUpdated(new RemoteAssistanceUpdateConfigurationCompleted(requestId, false).ToXmlString());
            }
        }

        public async void SendPasswordResetRequest(Guid requestId, string email)
        {
            // The client's result is mapped to a response code for the password-reset completion
            // event, and each branch below raises one such event.
            ResetPasswordRequestResult result = await this.oneCustomerClient.Value.SendResetPasswordEmailRequestAsync(email);

            if (result.Ok())
            {
                this.RaisePasswordResetRequestCompleted(requestId, RemoteAssistancePasswordResetResponseCode.success);
                return;
            }

            switch (result.ErrorCode)
            {
                // A user missing from the tenant is reported with the same success code as a real
                // reset, so the caller cannot tell the two apart.
                case OneCustomerErrorCode.UserNotExistsInTenant:
                    this.RaisePasswordResetRequestCompleted(requestId, RemoteAssistancePasswordResetResponseCode.success);
                    break;
                case OneCustomerErrorCode.InvalidEmail:
                    this.RaisePasswordResetRequestCompleted(requestId, RemoteAssistancePasswordResetResponseCode.inValidEmailOrFormat);
                    break;
                case OneCustomerErrorCode.ServiceNotAvailable:
                    this.Log().Error("Request to OneCustomer to send reset password email failed because service was not available");
                    this.RaisePasswordResetRequestCompleted(requestId, RemoteAssistancePasswordResetResponseCode.backendError);
                    break;
                // Every error code not listed above lands here: the raw error string is logged and
                // the caller sees a connection error.
                default:
                    this.Log().Error("Request to OneCustomer to send reset password email failed due to unknown error: " + result.ErrorString);
                    this.RaisePasswordResetRequestCompleted(requestId, RemoteAssistancePasswordResetResponseCode.connectionError);
                    break;
            }
        }

        public async void SendMatchRegionRequest(Guid requestId, string partnerEmail)
        {
            RegionMatchRequestResult result = await this.consentServiceClient.Value.MatchRegion(partnerEmail);
            if (result.ErrorCode == ConsentServiceErrorCode.InvalidEmail)
            {
                /* Converted to undefined as Invalid Email or Random Email will
                 * convert to undefined within SocialInitiator(SI). SI considers
                 * invalid email as Random Email as well thus there's no
                 * difference handling it right away here.
                 */
                result = new RegionMatchRequestResult(EndUserRegion.Undefined);
            }
            
            // Publishes the region as its enum name; error codes other than InvalidEmail are not
            // special-cased and pass through with whatever region the result carries.
            this.EventBroker.RemoteAssistanceEndUserRegionCheckCompleted(result.EndUserRegion.ToString());
        }

        /// <inheritdoc/>
        public void LogOnWithRequestId(Guid requestId)
        {
            // Delegates entirely to the login delegate; no id mapping or session state is touched
            // here.
            this.loginDelegate.Value.LogOnWithRequestId(requestId);
        }

        /// <inheritdoc/>
        public void UploadSettingsToInstrument(string fittingSessionId)
        {
            using ISessionDataTransaction transaction = this.sessionStorage.Value.GetSessionForWrite(fittingSessionId);

            // The write transaction is opened before the connection check so either outcome ends
            // it: a missing connection or an empty connection state rolls back and returns without
            // flushing.
            bool hasConnection = this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out Phoenix.BusinessLogic.MediumConnectionSession? mediumConnectionSession);

            if (!hasConnection || !mediumConnectionSession!.ConnectionState.Any())
            {
                transaction.Rollback();
                return;
            }

            // Flushes device data for the transaction's session over the found connection with the
            // flag set to false, then commits; the using declaration disposes the transaction on
            // both paths.
            this.halFittingManager.Value.FlushDeviceData(transaction.Session, mediumConnectionSession, false);
            transaction.Commit();
        }


        /// <inheritdoc/>
        public void Connect(string fittingSessionId, string remoteAssistanceId, string brandName, string installationId)
        {
            // CanConnect guards SetRemoteAssistanceId, which reads ClientData on the session
            // without a null check; without this guard a session lacking client data would throw
            // instead of being logged and skipped.
            if (!this.CanConnect(fittingSessionId))
            {
                return;
            }

            // The order matters: the private Connect looks the id up in the remote assistance
            // storage, which only holds it once SetRemoteAssistanceId has registered the session;
            // otherwise it throws InvalidOperationException.
            this.SetRemoteAssistanceId(fittingSessionId, remoteAssistanceId);
            this.Connect(fittingSessionId, brandName, installationId);
        }

        /// <inheritdoc/>
        public async void Disconnect(string fittingSessionId, Guid requestId)
        {
            this.Log().Warn("[RemoteAssistanceManager] Disconnect RemoteAssistance session start");

            // With no registered id there is nothing to close, but the completion event is still
            // raised so the request identified by requestId gets its reply.
            string? remoteAssistanceId = this.GetRemoteAssistanceIdInternal(fittingSessionId);
            if (remoteAssistanceId == null)
            {
                var completed = new RemoteAssistanceDisconnectCompleted(requestId);
                this.EventBroker.RemoteAssistanceDisconnectCompleted(fittingSessionId, completed.ToXmlString());
                return;
            }

            // Runs before DisconnectAsync; CloseChannels catches its own exceptions, so a failure
            // there does not stop the cloud disconnect.
            this.CloseChannels(remoteAssistanceId, fittingSessionId);
            try
            {
                await this.remoteAssistanceCloudSession.Value.DisconnectAsync(remoteAssistanceId);
            }
            catch (Exception ex)
            {
                // We have to care of Disconnected event in case of failure as well
                this.Log().Warn("[RemoteAssistanceManager] RemoteAssistance disconnect failed", ex);
            }

            // Reached whether or not DisconnectAsync threw: the storage entry for the id is
            // removed and the completion event is raised in both cases.
            this.RemoteAssistanceManagerStorage.TryDeleteRemoteAssistanceSession(remoteAssistanceId);
            this.Log().Warn("[RemoteAssistanceManager] Disconnect RemoteAssistance session completed");
            var disconnectCompleted = new RemoteAssistanceDisconnectCompleted(requestId);
            this.EventBroker.RemoteAssistanceDisconnectCompleted(fittingSessionId, disconnectCompleted.ToXmlString());
        }

        /// <inheritdoc/>
        public async void SendTextMessage(string fittingSessionId, string message)
        {
            // Throws InvalidOperationException when no id is registered, unlike the null-returning
            // lookup used by EndVisit and the other send methods.
            string? remoteAssistanceId = this.GetRemoteAssistanceIdWithException(fittingSessionId);

            await this.TryCallAndLog(() => this.RemoteAssistanceCloudTransport.SendBLMessageAsync(
                remoteAssistanceId,
                "TextMessages",
                new RemoteMessage("SendTextChatMessage", message)));

            // TryCallAndLog swallows send failures and returns default, so the delivered event is
            // raised once the attempt finishes, whether or not the message went out.
            this.EventBroker.RemoteAssistanceTextMessageDelivered(fittingSessionId);
        }

        /// <inheritdoc/>
        public async void StartVisit(string fittingSessionId)
        {
            // Uses the same throwing lookup as SendTextMessage; the visit-started message goes on
            // the VisitStatus channel with the status enum name as its payload.
            string? remoteAssistanceId = this.GetRemoteAssistanceIdWithException(fittingSessionId);

            await this.TryCallAndLog(() =>
                this.RemoteAssistanceCloudTransport.SendBLMessageAsync(
                    remoteAssistanceId,
                    "VisitStatus",
                    new RemoteMessage("ManageVisit", VisitStatus.Started.ToString())));
        }

        /// <inheritdoc/>
        public async void EndVisit(string fittingSessionId)
        {
            // Unlike StartVisit, a missing id makes this return silently, and a send exception is
            // caught here and only logged.
            string? remoteAssistanceId = this.GetRemoteAssistanceIdInternal(fittingSessionId);
            if (remoteAssistanceId == null)
            {
                return;
            }

            try
            {
                await this.RemoteAssistanceCloudTransport.SendBLMessageAsync(
                    remoteAssistanceId,
                    "VisitStatus",
                    new RemoteMessage("ManageVisit", VisitStatus.EndedByHCP.ToString()));
                }
                catch (Exception ex)
                {
                    this.Log().Fatal("Exception was thrown and ignored", ex);
                }
            }

        // Sends nothing unless both a remote assistance id and a medium connection exist for the
        // fitting session; it then passes the session data, the connection state and the visible
        // programming state to the data sender.
        public void SendSelectedInstrumentsDetails(string fittingSessionId, Phoenix.Sideable<HearingInstrumentProgrammingState> visibleHearingInstrumentProgrammingState)
        {
            string? remoteAssistanceId = this.GetRemoteAssistanceIdInternal(fittingSessionId);

            if (remoteAssistanceId == null)
            {
                return;
            }

            Phoenix.BusinessLogic.SessionData sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);

            if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out Phoenix.BusinessLogic.MediumConnectionSession? mediumConnectionSession))
            {
                return;
            }

            // The null-forgiving operator relies on TryFindMediumConnectionForRead having returned
            // true, which is checked above.
            this.selectedHearingInstrumentDataSender.Value.SendSelectedInstrumentsDetails(
                remoteAssistanceId,
                fittingSessionId,
                sessionData,
                mediumConnectionSession!.ConnectionState,
                visibleHearingInstrumentProgrammingState);
        }

        // Uses the same two guards as SendSelectedInstrumentsDetails but sends the disconnecting
        // notification, without the fitting session id or the programming state.
        public void SendDisconnectingStarted(string fittingSessionId)
        {
            string? remoteAssistanceId = this.GetRemoteAssistanceIdInternal(fittingSessionId);

            if (remoteAssistanceId == null)
            {
                return;
            }

            Phoenix.BusinessLogic.SessionData sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);

            if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out Phoenix.BusinessLogic.MediumConnectionSession? mediumConnectionSession))
            {
                return;
            }

            this.selectedHearingInstrumentDataSender.Value.SendSelectedInstrumentsDisconnectingNotification(remoteAssistanceId, sessionData, mediumConnectionSession!.ConnectionState);
        }

        /// <inheritdoc/>
        public async void SendRestartVideoSession(string fittingSessionId, string videoSessionId)
        {
            string? remoteAssistanceId = this.GetRemoteAssistanceIdInternal(fittingSessionId);
            if (remoteAssistanceId == null)
            {
                return;
            }

            // The video session id is wrapped in a request object and serialized to XML as the
            // payload on the VideoControl channel; a failed send is only logged.
            var command = new RestartVideoSessionRequest
            {
                SessionId = videoSessionId,
            };

            await this.TryCallAndLog(() => this.RemoteAssistanceCloudTransport.SendBLMessageAsync(
                remoteAssistanceId,
                "VideoControl",
                new RemoteMessage("VideoControlRestartSession", command.ToXmlString())));
        }

        /// <inheritdoc/>
        public string? GetRemoteAssistanceId(string fittingSessionId)
        {
            // Prefers the id stored in the session's client data, where SetRemoteAssistanceId
            // writes it; each null-conditional step yields null when the client data, the social
            // client or its remote assistance data is missing.
            string? remoteAssistanceId = this.sessionStorage.Value
                .GetSessionForRead(fittingSessionId).ClientData?.SocialClient?.RemoteAssistanceData?.RemoteAssistanceId;

            if (remoteAssistanceId == null)
            {
                // Falls back to the remote assistance storage; the lookup's return value is
                // ignored, so whatever it writes to the out variable is what gets returned.
                this.RemoteAssistanceManagerStorage.TryFindRemoteAssistanceIdByFittingSessionId(fittingSessionId, out remoteAssistanceId);
            }

            return remoteAssistanceId;
        }

        /// <inheritdoc/>
        public string? GetCloudAddress()
        {
            return this.remoteAssistanceCloudSessionConfiguration.Value.RaCloudUrl;
        }

        /// <inheritdoc/>
        public async void RequestVideoCallData(string fittingSessionId)
        {
            string? remoteAssistanceId = this.GetRemoteAssistanceIdInternal(fittingSessionId);
            if (remoteAssistanceId == null)
            {
                return;
            }

            // TryCallAndLog returns null both when the call throws and when it yields null; either
            // case produces error credentials, so the broker event is raised on every path that
            // passes the id check.
            VideoCallData? videoCallData = await this.TryCallAndLog(
                () => this.remoteAssistanceCloudConfiguration.Value.GetVideoCallDataAsync(remoteAssistanceId));

            var credentials = videoCallData == null
                ? OpenTokVideoCallCredentials.WithError()
                : new OpenTokVideoCallCredentials(videoCallData.SessionId, videoCallData.ApiKey, videoCallData.ConnectionToken);

            this.EventBroker.RemoteAssistanceVideoCallDataAvailable(fittingSessionId, credentials.ToXmlString());
        }

        /// <inheritdoc/>
        public void RestoreSessionToRemoteAssistanceUploadSnapshot(string fittingSessionId)
        {
            // Restores the snapshot first, then raises the requery event so that listeners reread
            // settings that already reflect the restored state.
            this.halFittingManager.Value.RestoreRemoteAssistanceUploadSnapshot(fittingSessionId);
            this.EventBroker.InstrumentSettingsRequerySuggested(fittingSessionId);
        }

        /// <inheritdoc/>
        public bool HcpHasRegionAssigned()
        {
            // A null region and an empty region both count as unassigned.
            return !string.IsNullOrEmpty(this.identityProvider.Value.UserRegion);
        }

        /// <summary>
        /// Closes the cloud communication channels, called at the beginning of disconnect
        /// to avoid entering diconnected twice, once on disconnect and once on close.
        /// </summary>
        /// <param name="remoteAssistanceId">the id for the remote assistance session.</param>
        /// <param name="fittingSessionId">the fittingsession id.</param>
        private void CloseChannels(string remoteAssistanceId, string fittingSessionId)
        {
            try
            {
                // The flag is committed before any close call is issued, so code that reads
                // AreCloudChannelsOpen already sees false while the closes are in flight.
                using (IRemoteAssitanceSessionTransaction transaction = this.RemoteAssistanceManagerStorage.FindRemoteAssistanceSessionForWrite(fittingSessionId))
                {
                    transaction.Session.AreCloudChannelsOpen = false;
                    transaction.Commit();
                }

                // dont care about if channel already closed, can be closed from cloud side
                this.RemoteAssistanceCloudTransport.CloseChannelAsync(remoteAssistanceId, "ConnectionStatus");
                // The close calls are started without awaiting, so the catch below only sees
                // failures from the transaction or from starting a close, not from a close that
                // fails later.
                this.RemoteAssistanceCloudTransport.CloseChannelAsync(remoteAssistanceId, "TextMessages");
                this.RemoteAssistanceCloudTransport.CloseChannelAsync(remoteAssistanceId, "VisitStatus");
                this.RemoteAssistanceCloudTransport.CloseChannelAsync(remoteAssistanceId, "HearingInstrumentsInfo");
                this.RemoteAssistanceCloudTransport.CloseChannelAsync(remoteAssistanceId, "DetectedInstruments");
            }
            catch (Exception ex)
            {
                // Errors are logged at debug level and not rethrown, which lets Disconnect go on
                // to the cloud disconnect.
                this.Log().Debug("CloseChannels error: " + ex.ToString());
            }
        }

        private bool CanConnect(string fittingSessionId)
        {
            // Only checks that client data exists for the fitting session; whether a remote
            // assistance id is already set is not examined.
            var canConnect = this.sessionStorage.Value.GetSessionForRead(fittingSessionId).ClientData != null;
            if (!canConnect)
            {
                this.Log().Warn("No client session data available when trying to connect to session:  " + fittingSessionId);
            }

            return canConnect;
        }

        private void SetRemoteAssistanceId(string fittingSessionId, string remoteAssistanceId)
        {
            // If remote assistance is started from client data (ie one customer -> link event) we have to store the remote assistance id
            // in fitting session for later use in disconnect event
            using (ISessionDataTransaction transaction = this.sessionStorage.Value.GetSessionForWrite(fittingSessionId))
            {
                // Read before the storage update so the comparison further down can tell whether
                // the session's client data needs rewriting.
                string? existingRemoteAssistanceId = transaction.Session.ClientData.SocialClient?.RemoteAssistanceData?.RemoteAssistanceId;

                // On success the storage transaction is committed and disposed at once; if the
                // entry cannot be got or created, InvalidOperationException is thrown before the
                // fitting session is changed.
                if (this.RemoteAssistanceManagerStorage.TryGetOrCreateRemoteAssistanceSessionForWrite(
                    remoteAssistanceId,
                    fittingSessionId,
                    out IRemoteAssitanceSessionTransaction? remoteAssistanceTransaction))
                {
                    remoteAssistanceTransaction.Commit();
                    remoteAssistanceTransaction.Dispose();
                }
                else
                {
                    throw new InvalidOperationException("The Remote Assistance Storage did not create remote session for fittingsessionId=" + fittingSessionId);
                }

                // The fitting session is only rewritten when the id differs from the stored one,
                // for example a stored null or an older id; an equal id leaves the write
                // transaction disposed without Commit.
                if (!remoteAssistanceId.Equals(existingRemoteAssistanceId))
                {
                    // Missing intermediate objects are created here so the id can be assigned
                    // without further null checks.
                    if (transaction.Session.ClientData.SocialClient == null)
                    {
                        transaction.Session.ClientData.SocialClient = new BusinessLogic.SocialClient();
                    }

                    if (transaction.Session.ClientData.SocialClient.RemoteAssistanceData == null)
                    {
                        transaction.Session.ClientData.SocialClient.RemoteAssistanceData = new BusinessLogic.RemoteAssistanceData();
                    }

                    transaction.Session.ClientData.SocialClient.RemoteAssistanceData.RemoteAssistanceId = remoteAssistanceId;
                    // IsSaved is cleared together with the id change and goes out in the same
                    // commit.
                    transaction.Session.IsSaved = false;

                    transaction.Commit();
                }
            }
        }

        private void Connect(string fittingSessionId, string brandName, string installationId)
        {
            // Throws if SetRemoteAssistanceId has not registered the id first.
            string remoteAssistanceId = this.GetRemoteAssistanceIdWithException(fittingSessionId);

            this.Log().Debug("Connecting to cloud.");

            // BOTS-1043, version and channel setup according to specification BOTS-960
            SupportedVersionsAndChannels supportedVersions = this.supportedVersionsResolver.Value.ResolveSupportedVersionsAndChannels(brandName);

            // The returned task is not awaited, so Connect returns once the call has started; the
            // queueing wrapper built in the constructor is the callbacks object, and the last two
            // arguments are passed as null.
            this.remoteAssistanceCloudSession.Value.ConnectAsync(remoteAssistanceId, Participant.HCP, this.remoteAssistanceCloudSessionCallbacks, supportedVersions, installationId, null, null);
        }

        private string? GetRemoteAssistanceIdInternal(string fittingSessionId)
        {
            // Looks only in the remote assistance storage, never in the session's client data as
            // GetRemoteAssistanceId does; a false result from the lookup becomes null.
            if (this.RemoteAssistanceManagerStorage.TryFindRemoteAssistanceIdByFittingSessionId(fittingSessionId, out string? remoteAssistanceId))
            {
                return remoteAssistanceId;
            }

            return null;
        }

        private string GetRemoteAssistanceIdWithException(string fittingSessionId)
        {
            return this.GetRemoteAssistanceIdInternal(fittingSessionId) ?? throw new InvalidOperationException("The fitting remoteAssistanceId stored on the Remote Assistance Manager Session is not present");
        }

        private async Task<T?> TryCallAndLog<T>(Func<Task<T>> call)
        {
            try
            {
                // The call is awaited inside the try, so both synchronous throws and faulted tasks
                // are caught; on any exception the error is logged at fatal level and default is
                // returned, which is null for reference results such as VideoCallData.
                return await call();
            }
            catch (Exception ex)
            {
                this.Log().Fatal("Exception was thrown and ignored", ex);
            }

            return default;
        }

        private void RaisePasswordResetRequestCompleted(Guid requestId, RemoteAssistancePasswordResetResponseCode responseCode)
        {
            // Serializes the request id and response code to XML as the event payload, so callers
            // can match each completion to its request by requestId.
            this.EventBroker.RemoteAssistancePasswordResetRequestCompleted(
                new RemoteAssistancePasswordResetRequestCompleted
                {
                    RequestId = requestId,
                    ResponseCode = responseCode,
                }.ToXmlString());
        }
    }
}
