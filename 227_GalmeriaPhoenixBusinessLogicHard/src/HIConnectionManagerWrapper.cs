/*
 * Forwards every hearing-instrument connection call to the injected service, either directly or by
 * scheduling it on the shared action queue. The queue context is built from the session id alone,
 * or from the session id and port. Session-wide work such as detection, session creation, closing
 * and subscription uses SessionContext. Connect, close, disconnect, bonding, beeps and radio
 * queries use PortContext. Each method first logs the call through Utils.LogCall, whose returned
 * name is passed on to the base helpers. The returned tasks differ per method: some come from base
 * helpers, some are already completed, and two methods wait on the queue token.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.HearingInstrumentContracts;
// using Syrora.MpHal.HIConnectionManagerInterface;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.Composition;
using DetectCommand = Galmeria.Phoenix.BusinessLogic.HIConnection.DetectCommand;
using DetectCatalog = Galmeria.Phoenix.BusinessLogic.HIConnection.DetectCatalog;
using IDetectCommandBuilder = Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IDetectCommandBuilder;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Exported twice with IsSingleton set: under the name ServiceWrapper for IHIConnectionManager,
    /// and for ISupportsNewConnectFlow.
    /// </summary>
    [Export("ServiceWrapper", typeof(IHIConnectionManager), IsSingleton = true)]
    [Export(typeof(ISupportsNewConnectFlow), IsSingleton = true)]
    internal  class HIConnectionManagerWrapper : NewConnectServiceWrapperBase<IHIConnectionManager>, IHIConnectionManager
    {
        /// <summary>
        /// The wrapped service is the IHIConnectionManager instance named HalAccessFacade. Logging
        /// is optional and stays null when none is supplied. All three are handed to the base
        /// class.
        /// </summary>
        [ImportingConstructor]
        public HIConnectionManagerWrapper(
            IActionQueue actionQueue,
            [Instance("HalAccessFacade")] IHIConnectionManager service,
            [Instance(IsOptional = true)] ILogging<HIConnectionManagerWrapper> logging = null)
            :base(actionQueue, service, logging)
        {
        }

        /// <summary>
        /// Hands the service call to the base helper RunActionAsyncNoWait on the session context,
        /// unlike the overload below, which builds and queues the function itself.
        /// </summary>
        public Task DetectAsync(string sessionId, IDetectionCallbacks callbacks,
            InstrumentScanMode scanMode = InstrumentScanMode.FullScan)
        {
            string methodName = Utils.LogCall(this, nameof(DetectAsync), sessionId);

            return RunActionAsyncNoWait(
                () => Service.DetectAsync(sessionId, callbacks, scanMode),
                SessionContext(sessionId),
                methodName
            );
        }

        /// <summary>
        /// Overload carrying known BLE ports. The detection is queued on the session context and a
        /// completed task is returned at once, so a caller awaiting it does not see when detection
        /// ends or whether it failed.
        /// </summary>
        public Task DetectAsync(
            string sessionId,
            IDetectionCallbacks callbacks,
            string[] knownBlePorts,
            InstrumentScanMode scanMode = InstrumentScanMode.FullScan)
        {
            string methodName = Utils.LogCall(this, nameof(DetectAsync), sessionId);

            Func<Task> runAction = async () =>
            {
                Task task = Service.DetectAsync(sessionId, callbacks, knownBlePorts, scanMode);
                // WaitTask runs inside the queued function, so any waiting on the service task
                // happens in the queue and not in the caller.
                await WaitTask(this, task, methodName);
            };

            ActionQueue.QueueFunction(SessionContext(sessionId), runAction, nameof(DetectAsync));
            return Task.CompletedTask;
        }

        public Task AbortAsync(string sessionId)
        {
            string methodName = Utils.LogCall(this, nameof(AbortAsync), sessionId);

            return RunActionAsyncWait(
                () => Service.AbortAsync(sessionId),
                SessionContext(sessionId),
                methodName
                );
        }

        /// <summary>
        /// Queued on the port context, so the beeps are ordered with work for that same port rather
        /// than with session-wide work.
        /// </summary>
        public Task PlaySideRecognitionBeepsAsync(string sessionId, string port, int volume)
        {
            string methodName = Utils.LogCall(this, nameof(PlaySideRecognitionBeepsAsync), sessionId);

            // Queue in-order
            Func<Task> runAction = async () =>
            {
                Task task = Service.PlaySideRecognitionBeepsAsync(sessionId, port, volume);
                await WaitTask(this, task, methodName);
            };

            // Wait for completion
            var result = ActionQueue.QueueFunction(
                PortContext(sessionId, port),
                runAction,
                nameof(PlaySideRecognitionBeepsAsync));
            // A null inner task is swapped for a completed one, so callers can always await the
            // returned value.
            return result.Result ?? Task.CompletedTask;            
        }

        /// <summary>
        /// Synchronous: Wait() on the queue token holds the calling thread until that wait returns.
        /// </summary>
        public void CreateSession(string sessionId, SessionInfo sessionInfo)
        {
            Utils.LogCall(this, nameof(CreateSession), sessionId);

            ActionQueue.QueueAction(
                SessionContext(sessionId),
                () => Service.CreateSession(sessionId, sessionInfo),
                nameof(CreateSession)
            ).Wait();
        }

        public Task CloseSessionAsync(string sessionId)
        {
            Utils.LogCall(this, nameof(CloseSessionAsync), sessionId);

            // The asynchronous close is queued on the session context. The blocking token.Wait()
            // is then moved to a thread-pool thread by Task.Run below, so the caller is not
            // blocked, and the returned task completes when that wait returns.
            var token = ActionQueue.QueueAsyncAction(
                SessionContext(sessionId),
                async () =>
                {
                    // ConfigureAwait(false) lets the code after the service call continue without
                    // resuming on a captured synchronization context.
                    await Service.CloseSessionAsync(sessionId)
                                    .ConfigureAwait(continueOnCapturedContext: false);
                },
                nameof(CloseSessionAsync));

            return Task.Run(() => token.Wait());
        }

        public Task<bool> AssignMediumAsync(string sessionId, IDetectionCallbacks callbacks, string connectionString)
        {
            Utils.LogCall(this, nameof(AssignMediumAsync), sessionId);
            
            // This RunFunctionAsync overload receives the plain session id and a true flag instead
            // of a context string.
            return RunFunctionAsync(
                async () => await Service.AssignMediumAsync(sessionId, callbacks, connectionString).ConfigureAwait(continueOnCapturedContext: false),
                sessionId,
                nameof(AssignMediumAsync),
                true);
        }

        public Task AbortAssignMediumAsync(string sessionId)
        {
            Utils.LogCall(this, nameof(AbortAssignMediumAsync), sessionId);
            // Called on the service directly, without the queue, so the abort is not held behind
            // AssignMediumAsync or any other work queued for this session.
            return Service.AbortAssignMediumAsync(sessionId);
        }

        public Task ConnectAsync(string sessionId, string port, string serialNumber, ConnectionOption connectionOption = ConnectionOption.None)
        {
            string methodName = Utils.LogCall(this, nameof(ConnectAsync), sessionId, port);

            // Routed through RunActionAsyncWait on the port context, the same helper AbortAsync
            // uses on the session context.
            return RunActionAsyncWait(
                () => Service.ConnectAsync(sessionId, port, serialNumber, connectionOption),
                PortContext(sessionId, port),
                methodName
                );
        }

        public Task CloseAsync(string sessionId, string port)
        {
            string methodName = Utils.LogCall(this, nameof(CloseAsync), sessionId, port);

            // After a HAL crash the service is left untouched. The error is logged and a task with
            // an empty body is returned, so a caller awaiting it sees success rather than an
            // exception.
            if (Utils.HalCrashed)
            {
                this.Log().Error("{0} ignored due to previous HAL crash", methodName);
                return Task.Factory.StartNew(() => { });
            }

            // Close and disconnect share RunBlockingActionAsync, a different helper from the one
            // ConnectAsync uses.
            return RunBlockingActionAsync(
                () => Service.CloseAsync(sessionId, port),
                PortContext(sessionId, port),
                methodName
                );
        }

        public Task DisconnectAsync(string sessionId, string port, DisconnectOption disconnectOption = DisconnectOption.Default)
        {
            string methodName = Utils.LogCall(this, nameof(DisconnectAsync), sessionId, port);

            // Same HAL-crash short cut as CloseAsync: the call is logged and answered with an
            // empty task.
            if (Utils.HalCrashed)
            {
                this.Log().Error("{0} ignored due to previous HAL crash", methodName);
                return Task.Factory.StartNew(() => { });
            }

            return RunBlockingActionAsync(
                () => Service.DisconnectAsync(sessionId, port, disconnectOption),
                PortContext(sessionId, port),
                methodName
                );
        }

        public Task<HeartbeatResult> HeartbeatAsync(string sessionId, string port)
        {
            Utils.LogCall(this, nameof(HeartbeatAsync), sessionId, port);

            // Called only in HI connection context. Therefore no need to wait.

            return Service.HeartbeatAsync(sessionId, port);
        }      

        /// <summary>
        /// The queue token is discarded without calling Wait on it, unlike CreateSession, so
        /// Subscribe returns as soon as the action is queued.
        /// </summary>
        public void Subscribe(string sessionId, IHIConnectionCallbacks callbacks)
        {
            Utils.LogCall(this, nameof(Subscribe), sessionId);            

            ActionQueue.QueueAction(
                SessionContext(sessionId),
                () => Service.Subscribe(sessionId, callbacks),
                nameof(Subscribe)
                );
        }

        /// <summary>
        /// Mirrors Subscribe on the same session context; the token is dropped, so the removal is
        /// not awaited.
        /// </summary>
        public void Unsubscribe(string sessionId, IHIConnectionCallbacks callbacks)
        {
            Utils.LogCall(this, nameof(Unsubscribe), sessionId);

            ActionQueue.QueueAction(
                SessionContext(sessionId),
                () => Service.Unsubscribe(sessionId, callbacks),
                nameof(Unsubscribe)
                );
        }

        /// <summary>
        /// Bonding goes through RunActionAsyncWait on the port context, as ConnectAsync does.
        /// </summary>
        public Task PerformBondingAsync(string sessionId, string port)
        {
            string methodName = Utils.LogCall(this, nameof(PerformBondingAsync), sessionId, port);

            return RunActionAsyncWait(
                () => Service.PerformBondingAsync(sessionId, port),
                PortContext(sessionId, port),
                methodName
                );
        }

        public Task<DetectCommand> ExecuteDetectCommandAsync(string sessionId, string port, DetectCommand detectCommand)
        {
            Utils.LogCall(this, nameof(ExecuteDetectCommandAsync), sessionId, port);

            // Called only in HI connection context. Therefore no need to wait.
            return Service.ExecuteDetectCommandAsync(sessionId, port, detectCommand);
        }
        
        public Task<DetectCatalog> GetCompatibleDetectCatalogAsync(string sessionId, string port)
        {
            Utils.LogCall(this, nameof(GetCompatibleDetectCatalogAsync), sessionId, port);

            // Called only in HI connection context. Therefore no need to wait.
            return Service.GetCompatibleDetectCatalogAsync(sessionId, port);
        }
        
        public Task<IDetectCommandBuilder> CreateDetectCommandBuilderAsync(string sessionId, string port)
        {
            Utils.LogCall(this, nameof(CreateDetectCommandBuilderAsync), sessionId, port);

            // Called only in HI connection context. Therefore no need to wait.
            return Service.CreateDetectCommandBuilderAsync(sessionId, port);
        }

        /// <summary>
        /// Unlike the bonded-device removal below, listing goes through the queue on the port
        /// context via RunFunctionAsync.
        /// </summary>
        public Task<BondedDeviceInfo[]> GetBondedStreamingDevicesAsync(string sessionId, string port)
        {
            string methodName = Utils.LogCall(this, nameof(GetBondedStreamingDevicesAsync), sessionId, port);

            return RunFunctionAsync(
                () => Service.GetBondedStreamingDevicesAsync(sessionId, port),
                PortContext(sessionId, port),
                methodName
                );
        }

        public Task RemoveBondedStreamingDeviceAsync(string sessionId, string port, int deviceHandle)
        {
            Utils.LogCall(this, nameof(RemoveBondedStreamingDeviceAsync), sessionId, port);

            // Called only in HI connection context. Therefore no need to wait.
            return Service.RemoveBondedStreamingDeviceAsync(sessionId, port, deviceHandle);
        }

        /// <summary>
        /// RSSI reads use the same RunFunctionAsync path and port context as the bonded-device
        /// list.
        /// </summary>
        public Task<int> GetRssiAsync(string sessionId, string port)
        {
            string methodName = Utils.LogCall(this, nameof(GetRssiAsync), sessionId, port);

            return RunFunctionAsync(
                () => Service.GetRssiAsync(sessionId, port),
                PortContext(sessionId, port),
                methodName
                );
        }
    }
}
