/*
 * Carries HAL function packages between two participants over a cloud proxy and stamps each
 * outgoing package with a shared transport session id. Replies whose id does not match are
 * rejected. A session is set up on the control channel: the sender calls SendControlAsync with a
 * new Guid, and the receiver's ControlProxyCallbacks stores that id, raises ReceiveControlAsync
 * and echoes it back. Data channels are opened with the transport itself as callback, so incoming
 * packages pass through ReceiveMessageAsync to the ReceivePackageAsync handlers. The handlers'
 * result or exception is serialized back as the reply, and SendAsync on the other side turns the
 * reply's flags back into results or exceptions. The lock-guarded TransportSessionId is shared by
 * all these paths and starts unset, so SendAsync throws until a control exchange or a supplied
 * instance has set an id.
 */
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.ChipService.RemoteAssistance.Serialization;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{
    internal class RemoteAssistanceTransport : IRemoteAssistanceTransport, IRemoteAssistanceCloudProxyCallback, IDisposable
    {
        /// <summary>
        /// Payload type tags let a receiver tell function packages from control packages;
        /// ReceiveMessageAsync ignores anything that is not a function package.
        /// </summary>
        private const string HalFunctionPackagePayloadType = "HalFunctionPackage";
        private const string HalControlPackagePayloadType = "HalControlPackage";

        /// <summary>
        /// cloudTimeout is in milliseconds (default 90000, i.e. 90 s). A null loggerProvider leaves
        /// the logger null, and every log call is null-conditional. Passing a TransportSessionId
        /// shares one session between instances; otherwise a fresh, unset one is created.
        /// </summary>
        internal RemoteAssistanceTransport(
            IRemoteAssistanceCloudProxy remoteAssistanceCloudTransport,
            IHalDataSerializer serializer,
            ILoggerProvider loggerProvider,
            string remoteAssistanceId,
            ParticipantMode participantMode,
            int cloudTimeout = 90000,
            TransportSessionId transportSessionId = null)
        {
            this.remoteAssistanceCloudProxyTransport = remoteAssistanceCloudTransport;
            this.serializer = serializer;
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
            this.remoteAssistanceId = remoteAssistanceId;
            this.participantMode = participantMode;
            this.cloudTimeout = cloudTimeout;
            this.transportSessionId = transportSessionId ?? new TransportSessionId();
        }

        /// <summary>
        /// Opens only the control channel, with a separate ControlProxyCallbacks instance, so
        /// control messages never reach this class's ReceiveMessageAsync; the open is bounded by
        /// cloudTimeout.
        /// </summary>
        public async Task OpenControlChannelsAsync()
        {
            var callbacks = new ControlProxyCallbacks(this, this.logger);
            using (this.logger?.CreatePerformanceSensor("RemoteAssistance.OpenChannelsAsync"))
            {
                await this.remoteAssistanceCloudProxyTransport.OpenChannelAsync(this.remoteAssistanceId, RemoteAssistanceParameters.ControlChannelId, callbacks, TimeSpan.FromMilliseconds(this.cloudTimeout)).ConfigureAwait(false);
            }
        }

        public async Task SendControlAsync()
        {
            // A new id for every control exchange replaces any earlier session on both ends once
            // it succeeds.
            Guid newTransportSessionId = Guid.NewGuid();

            using (var sensor = this.logger?.CreatePerformanceSensor("RemoteAssistance.SendControlAsync"))
            {
                // The id is stored locally before sending, because the reply echoes it and is
                // checked with Validate below. raiseEvent is false, so no ReceiveControlAsync
                // event fires on the sending side, and the returned flag is not used.
                await this.SetOrUpdateTransportSession(newTransportSessionId, false).ConfigureAwait(false);

                // Compose request
                var package = new HalControlPackage
                {
                    Timestamp = DateTime.UtcNow,
                    TransportSessionId = newTransportSessionId,
                };

                string encodedMessage = this.serializer.Serialize(package);
                this.logger?.Debug(() => "Sending remote message: " + encodedMessage);

                sensor?.Step("Creating remote message.");

                var message = new MessageRequest(HalControlPackagePayloadType, encodedMessage);

                sensor?.Step("Remote message created.");

                // Perform request
                try
                {
                    sensor?.Step("Sending remote message through the cloud.");
                    using (var sensorCloud = this.logger?.CreatePerformanceSensor("RemoteAssistance.SendControlAsync_Cloud"))
                    {
                        sensorCloud?.Step("Sending control package.");
                        this.logger?.Debug(() => "Sending Remote Transport control message ---> " + encodedMessage);
                        var response = await this.remoteAssistanceCloudProxyTransport.SendMessageAsync(this.remoteAssistanceId, RemoteAssistanceParameters.ControlChannelId, message).ConfigureAwait(false);

                        this.logger?.Debug(() => "Received remote message Payload: " + response.Payload);

                        // A missing payload gives a null package, which the check below treats as
                        // a failure.
                        HalControlPackage responsePackage = response.Payload == null
                                                                ? null
                                                                : this.serializer.Deserialize<HalControlPackage>(response.Payload);

                        // Fails when there is no reply, when the receiver answered Success =
                        // false, or when the echoed id differs from the one just set. The receiver
                        // answers Success = false when it has no ReceiveControlAsync subscriber,
                        // and that failure reply carries no session id.
                        if (responsePackage == null || !responsePackage.Success || !this.transportSessionId.Validate(responsePackage.TransportSessionId))
                        {
                            var businessErrorId = ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.RemoteAssistanceGenericCommunicationFailure);
                            RaiseCommunicationError(string.Empty, businessErrorId, "Request or response do not match the current transport medium session Id.", false);
                            // TaskCanceledException derives from OperationCanceledException, so
                            // the catch below also handles this throw: it raises
                            // CommunicationError a second time and then rethrows.
                            throw new TaskCanceledException("RemoteAssistanceTransport->SendControlAsync was cancelled. Request or response do not match the current transport medium session Id.");
                        }
                        sensorCloud?.Step("Response received.");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Timeouts and cancellations from the proxy are reported as a non-recoverable
                    // generic communication failure with an empty port before being rethrown.
                    var businessErrorId = ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.RemoteAssistanceGenericCommunicationFailure);
                    RaiseCommunicationError(string.Empty, businessErrorId, "Request to remote end timeout or cancelled.", false);
                    throw;
                }
                catch (Exception error)
                {
                    // Any other error is only logged and rethrown; no CommunicationError event is
                    // raised.
                    this.logger?.Warn("An error occurred during sending the initial control package.", error);
                    throw;
                }

            }
        }

        public async Task OpenChannelsAsync()
        {
            // Excludes the control channel, so both participant modes open the same five channels.
            var channelIds = this.GetChannelIds(false);
            // Each channel is opened on its own thread-pool task, so the opens run concurrently
            // and the order is not fixed.
            var tasks = channelIds.Select(channelId => Task.Run(async () =>
            {
                using (this.logger?.CreatePerformanceSensor("RemoteAssistance.OpenChannelsAsync"))
                {

                    // An end user opens HAL1 and HAL2 with the proxy's default wait. Every other
                    // case uses cloudTimeout: the detect channels in either mode, and all channels
                    // for HcpHost.
                    if (this.participantMode == ParticipantMode.EndUser &&
                        RemoteAssistanceParameters.ChannelIds.Contains(channelId))
                    {
                        await this.remoteAssistanceCloudProxyTransport.OpenChannelAsync(this.remoteAssistanceId, channelId, this).ConfigureAwait(false);
                    }
                    else
                    {
                        await this.remoteAssistanceCloudProxyTransport.OpenChannelAsync(this.remoteAssistanceId, channelId, this, TimeSpan.FromMilliseconds(this.cloudTimeout)).ConfigureAwait(false);
                    }
                }
            }));

            // Completes after every open has finished; if any open fails, the awaited task
            // rethrows that failure.
            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        public Task CloseChannelsAsync()
        {
            // Includes the control channel, so all six channels are closed in parallel. The
            // combined task is returned without being awaited here.
            var channelIds = this.GetChannelIds(true);
            var tasks = channelIds.Select(channelId => Task.Run(async () =>
                {
                    using (this.logger?.CreatePerformanceSensor("RemoteAssistance.CloseChannelsAsync"))
                    {
                        await this.remoteAssistanceCloudProxyTransport.CloseChannelAsync(this.remoteAssistanceId, channelId).ConfigureAwait(false);
                    }
                }));
            return Task.WhenAll(tasks);
        }

        public Task ClearChannelsAsync(CancellationToken cancellationToken, bool raiseEventOnError)
        {
            // Clears all six channels concurrently. The token is passed both to Task.Run, so a
            // task whose token is already cancelled does not start, and to the proxy call.
            var tasks = RemoteAssistanceParameters.AllChannelIds.Select(channelId => Task.Run(async () =>
            {
                using (this.logger?.CreatePerformanceSensor("RemoteAssistance.ClearChannelsAsync"))
                {
                    await this.remoteAssistanceCloudProxyTransport.ClearChannelAsync(this.remoteAssistanceId, channelId, cancellationToken).ConfigureAwait(false);
                }
            }, cancellationToken));
            try
            {
                // WhenAll is returned without being awaited, so faults from the individual clears
                // reach the caller when the returned task is awaited.
                return Task.WhenAll(tasks);
            }
            catch (OperationCanceledException)
            {
                if (raiseEventOnError)
                {
                    var businessErrorId = ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.RemoteAssistanceGenericCommunicationFailure);
                    RaiseCommunicationError(string.Empty, businessErrorId, "Request to remote end timeout or cancelled", false);
                }
                throw;
            }
        }

        public async Task<HalFunctionPackage> SendAsync(HalFunctionPackage halFunctionPackage, string channelId, string warningMessage = null)
        {
            try
            {
                // Every path is wrapped by the outer filter below, which logs non-cancellation
                // errors once and rethrows them.
                using (var logSensor = this.logger?.CreatePerformanceSensor("RemoteAssistance.SendAsync", string.Format(CultureInfo.InvariantCulture, "port '{0}' on channel '{1}'.", halFunctionPackage.Port, channelId)))
                {
                    // Takes the name of the first ChipCommand argument, or an empty string if
                    // there is none; it is used only in log text.
                    var commandName = halFunctionPackage.Arguments?.OfType<FunctionArgument<ChipCommand>>().FirstOrDefault()?.Value?.Name ?? String.Empty;
                    logSensor?.Step(string.Format(CultureInfo.InvariantCulture, "Serializing function package '{0}', {1}", halFunctionPackage.Name,commandName));

                    // Get throws InvalidOperationException when no session is set yet. That
                    // exception is not a cancellation, so it is logged as a warning and rethrown.
                    halFunctionPackage.TransportSessionId = this.transportSessionId.Get();

                    string encodedMessage = this.serializer.Serialize(halFunctionPackage);
                    this.logger?.Debug(() => "Sending remote message: " + encodedMessage);

                    logSensor?.Step("Creating remote message");

                    var message = new MessageRequest(HalFunctionPackagePayloadType, encodedMessage);

                    MessageResponse response;
                    try
                    {
                        logSensor?.Step("Sending remote message across cloud");
                        using (var sensorCloud = this.logger?.CreatePerformanceSensor("RemoteAssistance.SendAsync_Cloud"))
                        {
                            sensorCloud?.Step(string.Format(CultureInfo.InvariantCulture, "Sending '{0}'", halFunctionPackage.Name));
                            this.logger?.Debug(() => $"Sending Remote command {commandName}, on channel Id {channelId} ---> package {halFunctionPackage?.Name},  port {halFunctionPackage?.Port}");

                            response = await this.remoteAssistanceCloudProxyTransport.SendMessageAsync(this.remoteAssistanceId, channelId, message).ConfigureAwait(false);
                            sensorCloud?.Step("Received response");
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        var businessErrorId = ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.RemoteAssistanceGenericCommunicationFailure);
                        RaiseCommunicationError(halFunctionPackage.Port, businessErrorId, "Request to remote end timeout or cancelled", false);
                        throw;
                    }

                    // A reply with no payload, or one that deserializes to null, gives null to the
                    // caller instead of an exception.
                    if (response.Payload == null)
                    {
                        return null;
                    }

                    logSensor?.Step("Deserializing received payload");
                    this.logger?.Debug(() => "Received remote message Payload: " + response.Payload);

                    HalFunctionPackage responsePackage = this.serializer.Deserialize<HalFunctionPackage>(response.Payload);
                    logSensor?.Step(string.Format(CultureInfo.InvariantCulture, "Deserialized payload function package '{0}', {1}", responsePackage?.Name, commandName));

                    if (responsePackage == null)
                    {
                        return null;
                    }

                    // The session check comes first, so a reply from another session is never read
                    // for its result or error flags. Either the receiver flagged our id as
                    // foreign, or its echoed id differs from the current one.
                    if (responsePackage.MismatchingTransportSessionId || !this.transportSessionId.Validate(responsePackage.TransportSessionId))
                    {
                        var businessErrorId = ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.RemoteAssistanceGenericCommunicationFailure);
                        RaiseCommunicationError(halFunctionPackage.Port, businessErrorId, "Request or response do not match the current transport medium session Id.", false);
                        // Thrown as a cancellation, so the outer filter lets it through unlogged
                        // after CommunicationError has been raised.
                        throw new TaskCanceledException("SendAsync was cancelled by throwing TaskCanceledException manually.");
                    }

                    if (responsePackage.OperationCanceledRemotely)
                    {
                        var exception = new TaskCanceledException("SendAsync (responsePackage.OperationCanceledRemotely) was cancelled by throwing TaskCanceledException manually.");
                        // The Data entry lets callers tell a cancellation on the remote side apart
                        // from a local timeout, since both arrive as TaskCanceledException.
                        exception.Data.Add("OperationCanceledRemotely", true);
                        throw exception;
                    }

                    if (responsePackage.CommunicationException)
                    {
                        // Rebuilds the remote ChipServiceException from the error id and message
                        // that ReceiveMessageAsync packed into the reply.
                        throw new ChipServiceException(responsePackage.ErrorId, false, responsePackage.ExceptionMessage);
                    }

                    // Any other remote failure is surfaced as an InvalidOperationException that
                    // carries the remote type name and message.
                    if (!string.IsNullOrEmpty(responsePackage.ExceptionType))
                    {
                        throw new InvalidOperationException(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Remote exception thrown{0}{1}: {2}",
                                Environment.NewLine,
                                responsePackage.ExceptionType,
                                responsePackage.ExceptionMessage));
                    }

                    return responsePackage;
                }
            }
            catch (Exception error) when (!(error is OperationCanceledException))
            {
                this.logger?.Warn(warningMessage ?? "An error occurred", error);
                throw;
            }
        }

        public event ReceiveControlAsyncEventHandler ReceiveControlAsync;

        public event ReceivePackageAsyncEventHandler ReceivePackageAsync;

        public event EventHandler<CommunicationErrorEventArgs> CommunicationError;

        /// <summary>
        /// Proxy callback for the data channels. A null return means the message is ignored: a
        /// different assistance id, a channel outside the five non-control ids, or a non-function
        /// payload type.
        /// </summary>
        public async Task<MessageResponse> ReceiveMessageAsync(string receivedRemoteAssistanceId, string channelId, MessageRequest message)
        {
            using (var logSensor = this.logger?.CreatePerformanceSensor("RemoteAssistance.ReceiveAsync"))
            {
                if (this.remoteAssistanceId != receivedRemoteAssistanceId)
                {
                    return null;
                }

                // GetChannelIds throws InvalidDataException for an unknown participant mode, so
                // that case fails here as well.
                if (!this.GetChannelIds(false).Contains(channelId))
                {
                    return null;
                }

                if (message.PayloadType != HalFunctionPackagePayloadType)
                {
                    return null;
                }

                logSensor?.Step("Deserializing received payload.");
                this.logger?.Debug(() => "Received remote message Payload: " + message.Payload);

                HalFunctionPackage package = this.serializer.Deserialize<HalFunctionPackage>(message.Payload);
                logSensor?.Step(string.Format(CultureInfo.InvariantCulture,"Received function package '{0}' message payload length: '{1}'.", package?.Name, message.Payload.Length));

                // A payload that deserializes to null is rejected with an exception back to the
                // proxy instead of a reply.
                if (package == null)
                {
                    throw new ArgumentException("The message must contain a payload.");
                }

                this.logger?.Debug(() => $"Received Remote message of type {message.PayloadType} on channel Id {channelId} <--- package {package?.Name}, port {package?.Port}");

                // A package from another session is not passed to handlers. The reply echoes the
                // sender's own id and sets MismatchingTransportSessionId, which makes the sender's
                // SendAsync raise CommunicationError and throw.
                if (!this.transportSessionId.Validate(package.TransportSessionId))
                {
                    this.logger?.Error(string.Format(CultureInfo.InvariantCulture, "Transport medium session Id mismatch, skip processing of package: '{0}'.", package.Name));
                    var invalidPackage = new HalFunctionPackage
                    {
                        Name = package.Name,
                        Port = package.Port,
                        MismatchingTransportSessionId = true,
                        TransportSessionId = package.TransportSessionId,
                    };
                    string invalidEncodedMessage = this.serializer.Serialize(invalidPackage);
                    this.logger?.Debug(() => "Sending invalid Remote message: " + invalidEncodedMessage);
                    return new MessageResponse(HalFunctionPackagePayloadType, invalidEncodedMessage);
                }

                HalFunctionPackage responsePackage;
                try
                {
                    var eventArgs = new ReceivePackageAsyncEventArgs(package, message.Payload);

                    // The delegate is copied once, so subscribing or unsubscribing during dispatch
                    // does not change the invocation list used here.
                    var handler = this.ReceivePackageAsync;

                    if (handler == null)
                    {
                        return MessageResponse.Empty;
                    }

                    // Handlers are awaited one at a time in subscription order, and the loop stops
                    // at the first one that sets IsHandled, so later handlers never see the
                    // package.
                    var invocations = handler.GetInvocationList().Cast<ReceivePackageAsyncEventHandler>();
                    foreach (ReceivePackageAsyncEventHandler invocation in invocations)
                    {
                        await invocation.Invoke(this, eventArgs).ConfigureAwait(false);
                        if (eventArgs.IsHandled)
                        {
                            logSensor?.Step(string.Format(CultureInfo.InvariantCulture,"Package handled by '{0}'", invocation.GetType().Name));
                            break;
                        }
                    }

                    // An unhandled package, or a handled one with no response, gets
                    // MessageResponse.Empty. In both cases the sender's SendAsync returns null
                    // when the empty reply has no payload.
                    if (!eventArgs.IsHandled)
                    {
                        this.logger?.Error(string.Format(CultureInfo.InvariantCulture, "The message was not handled for '{0}'", package.Name));
                        return MessageResponse.Empty;
                    }

                    if (eventArgs.ResponsePackage == null)
                    {
                        return MessageResponse.Empty;
                    }

                    responsePackage = eventArgs.ResponsePackage;
                }
                catch (OperationCanceledException error)
                {
                    logSensor?.Step("Operation was cancelled");
                    this.logger?.Error("Response for message " + package.Name + " won't be sent as it was cancelled. Exception:", error);
                    responsePackage = new HalFunctionPackage
                    {
                        Name = package.Name,
                        Port = package.Port,
                        OperationCanceledRemotely = true,
                    };
                }
                catch (ChipServiceException error)
                {
                    logSensor?.Step("Caught chip service exception");
                    this.logger?.Error(string.Format(CultureInfo.InvariantCulture, "The callbacks failed during processing of package: '{0}'.", package.Name), error);
                    responsePackage = new HalFunctionPackage
                    {
                        Name = package.Name,
                        Port = package.Port,
                        ExceptionType = error.GetType().FullName,
                        CommunicationException = true,
                        ErrorId = error.CommunicationErrorId,
                        ExceptionMessage = error.Message,
                    };
                }
                catch (Exception error)
                {
                    logSensor?.Step("Caught exception");
                    this.logger?.Error(string.Format(CultureInfo.InvariantCulture, "The callbacks failed during processing of package: '{0}'.", package.Name), error);
                    responsePackage = new HalFunctionPackage
                    {
                        Name = package.Name,
                        Port = package.Port,
                        ExceptionType = error.GetType().FullName,
                        ExceptionMessage = error.Message,
                    };
                }

                logSensor?.Step("Serializing response package");
                // Copies the request's session id, trace id and trigger onto every reply,
                // including the error replies built above, so the sender's session check passes
                // and the reply stays tied to the request.
                responsePackage.TransportSessionId = package.TransportSessionId;
                responsePackage.RemoteTraceId = package.RemoteTraceId;
                responsePackage.Trigger = package.Trigger;
                string encodedMessage = this.serializer.Serialize(responsePackage);
                this.logger?.Debug(() => "Sending remote message: " + encodedMessage);
                logSensor?.Step("Returning remote response");
                return new MessageResponse(HalFunctionPackagePayloadType, encodedMessage);
            }
        }

        /// <summary>
        /// Set returns true when an id was already stored. Without an event, the result is true
        /// only for the first id. With an event, ReceiveControlAsync gets whether an id was
        /// replaced, and the result is false only when nobody subscribes. The new id is stored in
        /// every case, even when false is returned. Example: the first control package on a
        /// subscribed receiver gives Set = false, event needUpdate = false, and the result true.
        /// </summary>
        private async Task<bool> SetOrUpdateTransportSession(Guid newTransportSessionId, bool raiseEvent)
        {
            bool needUpdate = this.transportSessionId.Set(newTransportSessionId);
            if (!raiseEvent)
            {
                return !needUpdate;
            }

            var handler = this.ReceiveControlAsync;
            if (handler == null)
            {
                return false;
            }

            var eventArgs = new ReceiveControlAsyncEventArgs(needUpdate);
            await handler(this, eventArgs).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Adds the control id first when asked, so the list holds six ids with it and five
        /// without.
        /// </summary>
        private IEnumerable<string> GetChannelIds(bool includeControlChannel)
        {
            var channelIds = new List<string>();

            if (includeControlChannel)
            {
                channelIds.Add(RemoteAssistanceParameters.ControlChannelId);
            }

            switch (this.participantMode)
            {
                // Fall through is intended as the two participant modes can not be handled separately at this level
                case ParticipantMode.HcpHost:
                case ParticipantMode.EndUser:
                    channelIds.AddRange(RemoteAssistanceParameters.AllButControlChannelIds);
                    break;
                default:
                    throw new InvalidDataException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                            "The participant mode '{0}' is unknown.",
                            this.participantMode));
            }

            return channelIds;
        }

        /// <summary>
        /// Does nothing when there are no subscribers. The event args are built with null as their
        /// first and last values.
        /// </summary>
        private void RaiseCommunicationError(string port, string errorId, string infoMessage, bool recoverable)
        {
            var handler = this.CommunicationError;
            if (handler != null)
            {
                handler(
                this,
                new CommunicationErrorEventArgs(
                    null,
                    port,
                    errorId,
                    infoMessage,
                    recoverable,
                    null)
                );
            }
        }

        /// <summary>
        /// Control-channel callback that uses the owning transport's fields and session state, kept
        /// apart from the data-channel callback.
        /// </summary>
        private class ControlProxyCallbacks : IRemoteAssistanceCloudProxyCallback
        {
            private readonly RemoteAssistanceTransport parent;
            private readonly ILogger logger;

            internal ControlProxyCallbacks(RemoteAssistanceTransport parent, ILogger logger)
            {
                this.parent = parent;
                this.logger = logger;
            }

            public async Task<MessageResponse> ReceiveMessageAsync(string remoteAssistanceId, string channelId, MessageRequest message)
            {
                this.logger?.Debug(() => $"Received Remote control message of type {message.PayloadType} on channel Id {channelId}, payload <--- {message.Payload}");

                // Any mode other than HcpHost may accept a control package; a host receiving one
                // throws.
                if (this.parent.participantMode == ParticipantMode.HcpHost)
                {
                    throw new InvalidOperationException();
                }

                if (remoteAssistanceId != this.parent.remoteAssistanceId ||
                    channelId != RemoteAssistanceParameters.ControlChannelId)
                {
                    return null;
                }

                this.logger?.Debug(() => "Received remote message Payload: " + message.Payload);

                HalControlPackage package = this.parent.serializer.Deserialize<HalControlPackage>(message.Payload);
                bool needUpdate = await this.parent.SetOrUpdateTransportSession(package.TransportSessionId, true).ConfigureAwait(false);
                // Reached only when the receiver has no ReceiveControlAsync subscriber. The reply
                // has Success = false and no session id, so the sender's SendControlAsync fails.
                if (!needUpdate)
                {
                    string errorMessage = this.parent.serializer.Serialize(new HalControlPackage
                    {
                        Success = false,
                        Timestamp = DateTime.UtcNow,
                    });
                    this.logger?.Debug(() => "Sending remote error message: " + errorMessage);
                    return new MessageResponse(HalControlPackagePayloadType, errorMessage);
                }

                // Echoes the id just stored, which the sender validates against the id it set
                // before sending.
                string encodedMessage = this.parent.serializer.Serialize(new HalControlPackage
                {
                    TransportSessionId = package.TransportSessionId,
                    Success = true,
                    Timestamp = DateTime.UtcNow,
                });
                this.logger?.Debug(() => "Sending remote message: " + encodedMessage);

                return new MessageResponse(HalControlPackagePayloadType, encodedMessage);
            }
        }

        /// <summary>
        /// Holds a nullable Guid behind a ReaderWriterLockSlim, so the concurrent send and receive
        /// paths can read it while a control exchange replaces it. The value starts unset: Get
        /// throws until Set is called, and Validate returns false for every id until then.
        /// </summary>
        internal class TransportSessionId : IDisposable
        {
            public Guid Get()
            {
                this.lockSlim.EnterReadLock();
                try
                {
                    return this.value ??
                        throw new InvalidOperationException("The transport medium session id is not set");
                }
                finally
                {
                    this.lockSlim.ExitReadLock();
                }
            }

            /// <summary>
            /// The result is whether an earlier id was overwritten; it is false on the first call.
            /// </summary>
            public bool Set(Guid newTransportSessionId)
            {
                bool needUpdate = false;
                this.lockSlim.EnterWriteLock();
                try
                {
                    needUpdate = this.value != null;
                    this.value = newTransportSessionId;
                }
                finally
                {
                    this.lockSlim.ExitWriteLock();
                }

                return needUpdate;
            }

            public bool Validate(Guid otherTransportSessionId)
            {
                this.lockSlim.EnterReadLock();
                try
                {
                    return this.value != null &&
                           this.value.Equals(otherTransportSessionId);
                }
                finally
                {
                    this.lockSlim.ExitReadLock();
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The lock is disposed at most once. After disposal, ReaderWriterLockSlim rejects lock
            /// calls, so Get, Set and Validate must not be used.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!this.disposed && disposing)
                {
                    this.lockSlim.Dispose();
                }

                this.disposed = true;
            }

            private bool disposed;

            private Guid? value;
            private readonly ReaderWriterLockSlim lockSlim = new ReaderWriterLockSlim();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the session holder and nulls the field, so methods that reach the session id
        /// must not run after disposal. The proxy and the serializer are left untouched.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.logger?.Debug(() => FormattableString.Invariant($"Disposing {nameof(RemoteAssistanceTransport)}"));
                this.transportSessionId?.Dispose();
                this.transportSessionId = null;
            }
        }

        /// <summary>
        /// Timeout in milliseconds for the bounded channel opens.
        /// </summary>
        private readonly int cloudTimeout;
        private readonly IRemoteAssistanceCloudProxy remoteAssistanceCloudProxyTransport;
        private readonly IHalDataSerializer serializer;
        private readonly ILogger logger;
        private readonly string remoteAssistanceId;
        private readonly ParticipantMode participantMode;
        /// <summary>
        /// Not readonly because Dispose sets it to null; a supplied instance is disposed by this
        /// transport too.
        /// </summary>
        private TransportSessionId transportSessionId;
    }
}
