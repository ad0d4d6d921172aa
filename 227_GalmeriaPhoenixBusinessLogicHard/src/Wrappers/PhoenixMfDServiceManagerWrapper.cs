/*
 * Lets several feature contexts share one activation of the MfD service per medium connection
 * side. The service is activated for the first context and deactivated once no context callback
 * remains. Each side owns a CommonCallbacks object that stores one callback per context and a
 * per-context count of event subscriptions, and it fans the service's events for its session and
 * port out to every stored callback. ExecuteMethodAsync and HasOperationWithPath wrap their work
 * in ActivateAsync and DeactivateAsync; SubscribeAsync only activates and counts the subscription,
 * while UnsubscribeAsync removes it and then deactivates. Service calls that change state go
 * through RunActionAsyncWait with a per-port context, and lockObj guards the check-then-act steps
 * on the callback state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Syrora.MpHal.MfDServiceManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Wrappers;

/// <summary>
/// Exported as a singleton under both interfaces, so every importer shares one instance and
/// therefore one set of per-side activation and callback state.
/// </summary>
[Export(typeof(IPhoenixMfDServiceManager), IsSingleton = true)]
[Export(typeof(ISupportsNewConnectFlow), IsSingleton = true)]
internal class PhoenixMfDServiceManagerWrapper : NewConnectServiceWrapperBase<IMfDServiceManager>,
    IPhoenixMfDServiceManager
{
    /// <summary>
    /// Used only by GetStrictSideFromPort, to map a session and port back to the side whose
    /// callbacks apply.
    /// </summary>
    private readonly IMediumConnectionStorage mediumConnectionStorage;
    /// <summary>
    /// Holds one CommonCallbacks per side, picked with Value(side); each keeps its own contexts,
    /// subscription counts and service event handlers.
    /// </summary>
    private Sideable<CommonCallbacks> serviceCallbacks;
    /// <summary>
    /// Serialises the wrapper's check-then-act sequences, such as ContainsCallback before
    /// AddCallback and IsActivated before activating or deactivating.
    /// </summary>
    private readonly object lockObj = new object();

    [ImportingConstructor]
    public PhoenixMfDServiceManagerWrapper(
        IActionQueue actionQueue,
        IMfDServiceManager service,
        IMediumConnectionStorage mediumConnectionStorage,
        [Instance(IsOptional = true)] ILogging<PhoenixMfDServiceManagerWrapper>? logging)
        : base(actionQueue, service, logging)
    {
        // Both sides get a separate CommonCallbacks sharing the same logger, so activating one
        // side never touches the other side's contexts.
        serviceCallbacks = new Sideable<CommonCallbacks>
        {
            Left = new CommonCallbacks(logging),
            Right = new CommonCallbacks(logging),
        };

        this.mediumConnectionStorage = mediumConnectionStorage;
    }

    public Task ActivateAsync(string sessionId, string port, IMfDServiceCallbacks mfDServiceCallbacks, string context)
    {
        lock (lockObj)
        {
            // Throws InvalidOperationException when the session is unknown or no side uses this
            // port, before any callback state changes.
            var side = GetStrictSideFromPort(sessionId, port);
            // common callbacks for all methods invoked on MfDService test
            if (!serviceCallbacks.Value(side).ContainsCallback(context))
            {
                // Dictionary.Add throws on a duplicate key, so the check above turns a repeat
                // activation by the same context into a no-op that keeps the first callback
                // registered.
                serviceCallbacks.Value(side).AddCallback(context, mfDServiceCallbacks);
            }

            // activate MfD service only if it's deactivated
            if (IsActivated(sessionId, port))
            {
                // The new context just joins the existing activation; the handlers already
                // attached to the service will deliver events to it as well.
                return Task.CompletedTask;
            }

            // Returned while the lock is held: the async helper runs synchronously up to its first
            // incomplete await, so the handler re-attachment happens under lockObj while the
            // queued service call finishes later.
            return ActivateAsync(sessionId, port, side);
        }
    }
    
    /// <summary>
    /// Attaches this side's event handlers, then queues the actual service activation for the
    /// session and port.
    /// </summary>
    private async Task ActivateAsync(string sessionId, string port, StrictSide side)
    {
        var logMessage = Utils.LogCall(this, nameof(ActivateAsync), sessionId, port);

        // Detaching first keeps at most one registration of each handler per side if activation is
        // requested again, since removing a delegate that is not attached to a standard event does
        // nothing.
        serviceCallbacks.Value(side).UnsubscribeFromEvents(Service);
        serviceCallbacks.Value(side).SubscribeToEvents(Service, sessionId, port);

        // Queued under the per-port context and awaited, so a failed activation surfaces to the
        // caller's await.
        await RunActionAsyncWait(
            () => Service.ActivateAsync(sessionId, port),
            PortContext(sessionId, port),
            logMessage).ConfigureAwait(false);
    }

    /// <summary>
    /// Drops every context on this side, including ones still counted as listening to events, then
    /// deactivates only if the service reports itself active.
    /// </summary>
    public Task ForceDeactivateAsync(string sessionId, string port)
    {
        lock (lockObj)
        {
            var side = GetStrictSideFromPort(sessionId, port);
            serviceCallbacks.Value(side).ClearCallbacks();
            return IsActivated(sessionId, port) ? DeactivateAsync(sessionId, port, side) : Task.CompletedTask;
        }
    }

    /// <summary>
    /// Releases one context's hold on the activation. For example, if context A is the only one
    /// registered and has no subscriptions, its callback is removed, none remain, and the service
    /// is deactivated; if A still has a subscription, its callback is kept and nothing is
    /// deactivated.
    /// </summary>
    public Task DeactivateAsync(string sessionId, string port, string context)
    {
        lock (lockObj)
        {
            var side = GetStrictSideFromPort(sessionId, port);
            // A context with a live event subscription keeps its callback so events keep reaching
            // it until UnsubscribeAsync lowers its count to zero.
            if (!serviceCallbacks.Value(side).IsListeningToEvent(context))
            {
                serviceCallbacks.Value(side).RemoveCallback(context);
            }

            // deactivate service only if no other callback left
            return serviceCallbacks.Value(side).AnyCallback() ? Task.CompletedTask : DeactivateAsync(sessionId, port, side);
        }
    }

    /// <summary>
    /// Does not take lockObj itself; the handlers stay attached until the queued deactivation
    /// completes, so events raised during it still reach this side's callbacks.
    /// </summary>
    public async Task DeactivateAsync(string sessionId, string port, StrictSide side)
    {
        var logMessage = Utils.LogCall(this, nameof(DeactivateAsync), sessionId, port);

        await RunActionAsyncWait(
            () => Service.DeactivateAsync(sessionId, port),
            PortContext(sessionId, port),
            logMessage).ConfigureAwait(false);

        serviceCallbacks.Value(side).UnsubscribeFromEvents(Service);
    }

    /// <summary>
    /// Goes straight to the service rather than through the action queue.
    /// </summary>
    public IMfDServiceOperationPackageBuilder CreateServiceOperationPackageBuilder(string sessionId, string port)
    {
        Utils.LogCall(this, nameof(CreateServiceOperationPackageBuilder), sessionId, port);
        return Service.CreateServiceOperationPackageBuilder(sessionId, port);
    }

    /// <summary>
    /// Unlike the catalog and builder calls, package execution is queued under the port context and
    /// its task is returned to the caller.
    /// </summary>
    public Task ExecuteAsync(string sessionId, string port, IMfDServiceOperationPackage operationPackage)
    {
        var logMessage = Utils.LogCall(this, nameof(ExecuteAsync), sessionId, port);
        return RunActionAsyncWait(
            () => Service.ExecuteAsync(sessionId, port, operationPackage),
            PortContext(sessionId, port),
            logMessage);
    }

    /// <summary>
    /// Read directly from the service without queuing.
    /// </summary>
    public IMfDServiceCatalog GetServiceCatalog(string sessionId, string port)
    {
        Utils.LogCall(this, nameof(GetServiceCatalog), sessionId, port);
        return Service.GetServiceCatalog(sessionId, port);
    }

    /// <summary>
    /// True only when this context has a callback registered on the port's side and the service
    /// itself reports being active; throws like GetStrictSideFromPort when no side matches.
    /// </summary>
    public bool IsActivated(string sessionId, string port, string context)
    {
        Logging?.Info($"MfDServiceManager: {nameof(IsActivated)} called for sessionId: {sessionId}, port: {port}, context: {context}.");

        var side = GetStrictSideFromPort(sessionId, port);
        return serviceCallbacks.Value(side).ContainsCallback(context) &&
               IsActivated(sessionId, port);
    }

    /// <summary>
    /// The lock only covers queuing the subscription; the returned task completes after the lock is
    /// released.
    /// </summary>
    public Task SubscribeEventAsync(string sessionId, string port, params IMfDEventDeclaration[] eventDeclarations)
    {
        lock (lockObj)
        {
            var logMessage = Utils.LogCall(this, nameof(SubscribeEventAsync), sessionId, port);
            return RunActionAsyncWait(
                () => Service.SubscribeEventAsync(sessionId, port, eventDeclarations),
                PortContext(sessionId, port),
                logMessage);
        }
    }

    /// <summary>
    /// Same as the overload above, but names the events by string.
    /// </summary>
    public Task SubscribeEventAsync(string sessionId, string port, params string[] eventNames)
    {
        lock (lockObj)
        {
            var logMessage = Utils.LogCall(this, nameof(SubscribeEventAsync), sessionId, port);
            return RunActionAsyncWait(
                () => Service.SubscribeEventAsync(sessionId, port, eventNames),
                PortContext(sessionId, port),
                logMessage);
        }
    }

    /// <summary>
    /// Queues removal of event subscriptions under the port context; the lock covers only the
    /// queuing.
    /// </summary>
    public Task UnsubscribeEventAsync(string sessionId, string port, params IMfDEventDeclaration[] eventDeclarations)
    {
        lock (lockObj)
        {
            var logMessage = Utils.LogCall(this, nameof(UnsubscribeEventAsync), sessionId, port);
            return RunActionAsyncWait(
                () => Service.UnsubscribeEventAsync(sessionId, port, eventDeclarations),
                PortContext(sessionId, port),
                logMessage);
        }
    }

    /// <summary>
    /// String-named variant of the overload above.
    /// </summary>
    public Task UnsubscribeEventAsync(string sessionId, string port, params string[] eventNames)
    {
        lock (lockObj)
        {
            var logMessage = Utils.LogCall(this, nameof(UnsubscribeEventAsync), sessionId, port);
            return RunActionAsyncWait(
                () => Service.UnsubscribeEventAsync(sessionId, port, eventNames),
                PortContext(sessionId, port),
                logMessage);
        }
    }

    /// <summary>
    /// Asks the service directly, so it reflects the real activation state rather than the callback
    /// bookkeeping.
    /// </summary>
    private bool IsActivated(string sessionId, string port)
    {
        Utils.LogCall(this, nameof(IsActivated), sessionId, port);
        return Service.IsActivated(sessionId, port);
    }

    /// <summary>
    /// Runs one operation as a short-lived user of the service: activate for featureContext.Name,
    /// execute, then release that context. Returns the operation produced by the package builder,
    /// or null on any failure.
    /// </summary>
    public async Task<IMfDServiceOperation?> ExecuteMethodAsync(MfDServiceFeatureContext featureContext, string operationPath, MediumConnectionSession mediumConnection, StrictSide side,
        IMfDServiceCallbacks callbacks, Dictionary<string, object?>? input = null)
    {
        try
        {
            var mediumConnectionSessionId = mediumConnection.MediumConnectionId;
            // The port comes from the requested side; ActivateAsync later derives the side again
            // from this port.
            var port = mediumConnection.ConnectionState.Value(side).CommunicationPort;

            // The feature context name is the key under which the callback is stored and later
            // released.
            await ActivateAsync(mediumConnectionSessionId, port, callbacks, featureContext.Name).ConfigureAwait(false);
            
            // The helper logs and swallows its own failures and returns null, so the deactivation
            // below still runs when only the operation fails.
            var result = await ExecuteMfDServiceOperationAsync(mediumConnectionSessionId, port, operationPath,
                input).ConfigureAwait(false);

            await DeactivateAsync(mediumConnectionSessionId, port, featureContext.Name).ConfigureAwait(false);
            
            return result;
        }
        catch (Exception e)
        {
            // Reached when activation, side lookup or deactivation throws; the caller sees the
            // same null as for a failed operation.
            Logging?.Error($"Error while executing UTL method. Feature context: {featureContext.Name}, operation path: {operationPath}.", e);
            return null;
        }
    }

    /// <summary>
    /// Leaves the service activated after subscribing, because the context stays counted as
    /// listening until UnsubscribeAsync is called.
    /// </summary>
    public async Task SubscribeAsync(MfDServiceFeatureContext featureContext, string eventPath, MediumConnectionSession mediumConnection, StrictSide side, IMfDServiceCallbacks callbacks)
    {
        try
        {
            var mediumConnectionSessionId = mediumConnection.MediumConnectionId;
            var port = mediumConnection.ConnectionState.Value(side).CommunicationPort;

            await ActivateAsync(mediumConnectionSessionId, port, callbacks, featureContext.Name).ConfigureAwait(false);
            // This helper logs and swallows its own errors, including a missing event declaration,
            // so control always continues to the counter update below.
            await ExecuteMfDServiceSubscribeEventAsync(mediumConnectionSessionId, port, eventPath)
                .ConfigureAwait(false);
            
            lock (lockObj)
            {
                // Increments the context's subscription count. For example, subscribing two event
                // paths from context A gives a count of 2, and A's callback then survives every
                // DeactivateAsync until both are unsubscribed.
                serviceCallbacks.Value(side).ListenToEvent(featureContext.Name);
            }
        }
        catch (Exception e)
        {
            Logging?.Error($"Error while subscribing to UTL event. Feature context: {featureContext.Name}, event path: {eventPath}.", e);
        }
    }

    /// <summary>
    /// Reverses one SubscribeAsync call: unsubscribes the event, lowers the context's count, then
    /// tries to release the context's hold on the activation.
    /// </summary>
    public async Task UnsubscribeAsync(MfDServiceFeatureContext featureContext, string eventPath, MediumConnectionSession mediumConnection, StrictSide side)
    {
        try
        {
            var mediumConnectionSessionId = mediumConnection.MediumConnectionId;
            var port = mediumConnection.ConnectionState.Value(side).CommunicationPort;

            // If the service is already inactive, all contexts on this side are cleared and the
            // handlers detached, not only this feature context's entry.
            if (!IsActivated(mediumConnectionSessionId, port))
            {
                lock (lockObj)
                {
                    serviceCallbacks.Value(side).ClearCallbacks();
                    serviceCallbacks.Value(side).UnsubscribeFromEvents(Service);
                }
                Logging?.Warn($"UnsubscribeAsync was called for not activated MfDService. Feature context: {featureContext.Name}, event path: {eventPath}, side: {side}.");
                return;
            }

            // Errors inside this helper are logged and swallowed, so the count below is lowered
            // even if the service-side unsubscribe failed.
            await ExecuteMfdServiceUnsubscribeEventAsync(mediumConnectionSessionId, port, eventPath)
                .ConfigureAwait(false);
            
            lock (lockObj)
            {
                // When the count reaches zero the context stops being treated as listening, which
                // lets the following DeactivateAsync remove its callback.
                serviceCallbacks.Value(side).RemoveEvent(featureContext.Name);
            }

            // to avoid memory leak
            await DeactivateAsync(mediumConnectionSessionId, port, featureContext.Name).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Logging?.Error($"Error while unsubscribing from UTL event. Feature context: {featureContext.Name}, event path: {eventPath}, side: {side}.", e);
        }
    }

    /// <summary>
    /// Returns a pair: the first value tells whether the check ran without an exception, the second
    /// whether the catalog has the operation path. Any failure yields (false, false).
    /// </summary>
    public async Task<(bool, bool)> HasOperationWithPath(MfDServiceFeatureContext featureContext, string operationPath, MediumConnectionSession mediumConnection, StrictSide side, IMfDServiceCallbacks callbacks)
    {
        try
        {
            var mediumConnectionSessionid = mediumConnection.MediumConnectionId;
            var port = mediumConnection.ConnectionState.Value(side).CommunicationPort;

            await ActivateAsync(mediumConnectionSessionid, port, callbacks, featureContext.Name).ConfigureAwait(false);

            // The catalog is read right after activation completes, while this context still holds
            // the service active.
            var serviceCatalog = Service.GetServiceCatalog(mediumConnectionSessionid, port);
            var result = serviceCatalog.HasOperationWithPath(operationPath);

            await DeactivateAsync(mediumConnectionSessionid, port, featureContext.Name).ConfigureAwait(false);

            return (true, result);
        }
        catch (Exception e)
        {
            Logging?.Error($"Error occurred while checking if UTL operation exists. Feature context: {featureContext.Name}, operation path: {operationPath}, side: {side}.", e);
            return (false, false);
        }
    }

    /// <summary>
    /// Builds a one-operation package from the catalog declaration found for the path and executes
    /// it. Returns the operation instance from AddOperation, or null after logging any exception.
    /// </summary>
    private async Task<IMfDServiceOperation?> ExecuteMfDServiceOperationAsync(
        string mediumConnectionSessionId,
        string port,
        string operationPath,
        Dictionary<string, object?>? input = null)
    {
        try
        {
            // A null input becomes an empty dictionary, so an operation without arguments can be
            // added the same way.
            var parsedInput = input ?? new Dictionary<string, object?>();

            var operationDeclaration =
                GetServiceCatalog(mediumConnectionSessionId, port).FindOperationWithPath(operationPath);
            var packageBuilder = CreateServiceOperationPackageBuilder(mediumConnectionSessionId, port);
            // The operation is handed out through the out parameter before execution; that same
            // object is returned once the package has run.
            packageBuilder.AddOperation(operationDeclaration, parsedInput, out var operation);
            var package = packageBuilder.Build();

            // Awaited so that execution errors land in the catch below instead of escaping to the
            // caller.
            await ExecuteAsync(mediumConnectionSessionId, port, package).ConfigureAwait(false);

            return operation;
        }
        catch (Exception e)
        {
            Logging?.Error("Error while setting up and executing call to UTL method. " +
                          $"MediumConnectionSessionId: {mediumConnectionSessionId}, port: {port}, operation path: {operationPath}.", e);
            return null;
        }
    }

    /// <summary>
    /// Resolves the event path to a declaration and subscribes to it. A missing declaration and any
    /// exception are only logged, so callers never see a failure.
    /// </summary>
    private async Task ExecuteMfDServiceSubscribeEventAsync(
        string mediumConnectionSessionId,
        string port,
        string eventPath)
    {
        try
        {
            var eventDeclaration = GetEventDeclaration(mediumConnectionSessionId, port, eventPath);
            if (eventDeclaration == null)
            {
                Logging?.Error("There is no available event to be subscribed to in contract. " +
                              $"MediumConnectionSessionId: {mediumConnectionSessionId}, port: {port}, event path: {eventPath}.");
                return;
            }

            await SubscribeEventAsync(mediumConnectionSessionId, port, eventDeclaration).ConfigureAwait(false);
            Logging?.Info($"Successfully subscribed to {eventPath} event.");
        }
        catch (Exception e)
        {
            Logging?.Error("Error while subscribing UTL event. " +
                          $"MediumConnectionSessionId: {mediumConnectionSessionId}, port: {port}, event path: {eventPath}.", e);
        }
    }

    /// <summary>
    /// Mirror of the subscribe helper: resolves the path, unsubscribes, and only logs when the
    /// event is missing or the call throws.
    /// </summary>
    private async Task ExecuteMfdServiceUnsubscribeEventAsync(
        string mediumConnectionSessionId,
        string port,
        string eventPath)
    {
        try
        {
            var eventDeclaration = GetEventDeclaration(mediumConnectionSessionId, port, eventPath);
            if (eventDeclaration == null)
            {
                Logging?.Error("There is no available event to be unsubscribed from in contract.");
                return;
            }

            await UnsubscribeEventAsync(mediumConnectionSessionId, port, eventDeclaration).ConfigureAwait(false);
            Logging?.Info($"Successfully unsubscribed from {eventPath} event.");
        }
        catch (Exception e)
        {
            Logging?.Error("Error while unsubscribing UTL event. " +
                          $"MediumConnectionSessionId: {mediumConnectionSessionId}, port: {port}, event path: {eventPath}.", e);
        }
    }

    /// <summary>
    /// Checks HasEventWithPath before FindEventWithPath so an unknown path yields null, which
    /// callers log and skip.
    /// </summary>
    private IMfDEventDeclaration? GetEventDeclaration(
        string mediumConnectionSessionId, 
        string port, 
        string eventPath)
    {
        var serviceCatalog = GetServiceCatalog(mediumConnectionSessionId, port);
        if (!serviceCatalog.HasEventWithPath(eventPath))
        {
            return null;
        }

        return serviceCatalog.FindEventWithPath(eventPath);
    }

    /// <summary>
    /// Scans the connection's sides in StrictSides order and returns the first whose communication
    /// port equals the given port; a side with no state is skipped by the null-conditional access.
    /// </summary>
    private StrictSide GetStrictSideFromPort(string mediumConnectionId, string port)
    {
        var mediumConnection = mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId);
        if (mediumConnection == null)
        {
            // Thrown inside the lock of the calling method, so no callback state has been changed
            // yet.
            throw new InvalidOperationException($"Found no medium connection for mediumConnectionId: {mediumConnectionId}. This should not happen.");
        }

        foreach (var side in mediumConnection.ConnectionState.StrictSides())
        {
            if (mediumConnection.ConnectionState.Value(side)?.CommunicationPort == port)
            {
                return side;
            }
        }

        // Reached when no side uses the port.
        throw new InvalidOperationException($"Could not find side for given mediumConnectionId: {mediumConnectionId} and port: {port}. This should not happen.");
    }

    /// <summary>
    /// Per-side hub for service events: one instance listens to the shared service and forwards
    /// each event to every registered context callback whose session and port match.
    /// </summary>
    private class CommonCallbacks : IMfDServiceCallbacks
    {
        /// <summary>
        /// Maps a feature context name to the callbacks it registered; an empty map is what allows
        /// the wrapper to deactivate the service.
        /// </summary>
        private Dictionary<string, IMfDServiceCallbacks> contextCallbacks;
        /// <summary>
        /// Maps a feature context name to its number of live event subscriptions; entries are
        /// removed when the count drops to zero, so a present key always means a count of at least
        /// one.
        /// </summary>
        private Dictionary<string, int> isListeningToEvents;

        private ILogging? logging;

        /// <summary>
        /// Guards both dictionaries, since service events can arrive on other threads while the
        /// wrapper changes them.
        /// </summary>
        private readonly object callbacksLock = new object();

        /// <summary>
        /// Set by SubscribeToEvents; with port it filters the shared service's events down to this
        /// side's connection.
        /// </summary>
        private string sessionId;
        private string port;

        public CommonCallbacks(ILogging? logging)
        {
            contextCallbacks = new Dictionary<string, IMfDServiceCallbacks>();
            isListeningToEvents = new Dictionary<string, int>();
            this.logging = logging;
        }

        /// <summary>
        /// Throws ArgumentException if the context is already present; the wrapper checks
        /// ContainsCallback first.
        /// </summary>
        public void AddCallback(string context, IMfDServiceCallbacks callback)
        {
            lock (callbacksLock)
            {
                contextCallbacks.Add(context, callback);
            }
        }

        /// <summary>
        /// Removing a context that is not present does nothing.
        /// </summary>
        public void RemoveCallback(string context)
        {
            lock (callbacksLock)
            {
                contextCallbacks.Remove(context);
            }
        }

        public bool ContainsCallback(string context)
        {
            lock (callbacksLock)
            {
                return contextCallbacks.ContainsKey(context);
            }
        }

        public bool AnyCallback()
        {
            lock (callbacksLock)
            {
                return contextCallbacks.Any();
            }
        }

        /// <summary>
        /// Adds one to the context's count, creating the entry with 1 on the first subscription.
        /// </summary>
        public void ListenToEvent(string context)
        {
            lock (callbacksLock)
            {
                if (isListeningToEvents.ContainsKey(context))
                {
                    isListeningToEvents[context]++;
                }
                else
                {
                    isListeningToEvents.Add(context, 1);
                }
            }
        }

        /// <summary>
        /// Lowers the count and removes the entry at zero: with a count of 2 the entry drops to 1
        /// and stays, with a count of 1 it is removed. An unknown context is only logged.
        /// </summary>
        public void RemoveEvent(string context)
        {
            lock (callbacksLock)
            {
                if (!isListeningToEvents.ContainsKey(context))
                {
                    logging?.Info($"Unsubscribe called for event that was not subscribed before. Feature context: {context}.");
                    return;
                }

                isListeningToEvents[context]--;
                if (isListeningToEvents[context] == 0)
                {
                    isListeningToEvents.Remove(context);
                }
            }
        }

        /// <summary>
        /// Resets both the callbacks and the subscription counts, leaving no context to keep the
        /// service active.
        /// </summary>
        public void ClearCallbacks()
        {
            lock (callbacksLock)
            {
                isListeningToEvents.Clear();
                contextCallbacks.Clear();
            }
        }

        public bool IsListeningToEvent(string context)
        {
            lock (callbacksLock)
            {
                return isListeningToEvents.ContainsKey(context);
            }
        }

        public void ActivationStateChanged(string sessionId, string port, ActivationState activationState)
        {
        }

        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable)
        {
        }

        public void EventReceived(string sessionId, string port, MfdServiceEvent notification)
        {
        }

        /// <summary>
        /// Records which session and port the handlers should react to, then attaches them; the
        /// wrapper detaches first so each handler is attached once.
        /// </summary>
        public void SubscribeToEvents(IMfDServiceManager service, string sessionId, string port)
        {
            this.sessionId = sessionId;
            this.port = port;

            service.ActivationStateChanged += OnActivationStateChanged;
            service.CommunicationError += OnCommunicationError;
            service.MfDEventReceived += OnEventReceived;
        }
        
        /// <summary>
        /// Leaves the stored session, port and dictionaries unchanged; only the handler
        /// registrations are removed.
        /// </summary>
        public void UnsubscribeFromEvents(IMfDServiceManager service)
        {
            service.ActivationStateChanged -= OnActivationStateChanged;
            service.CommunicationError -= OnCommunicationError;
            service.MfDEventReceived -= OnEventReceived;
        }
        
        /// <summary>
        /// Events for other sessions or ports on the same service are ignored.
        /// </summary>
        private void OnActivationStateChanged(object? sender, ActivationStateChangedEventArgs e)
        {
            if (sessionId == e.SessionId && port == e.Port)
            {
                List<KeyValuePair<string, IMfDServiceCallbacks>> callbacks;
                lock (callbacksLock)
                {
                    // Snapshotting under the lock and invoking outside it lets a callback add or
                    // remove contexts without changing the collection being enumerated or blocking
                    // other threads on callbacksLock.
                    callbacks = contextCallbacks.ToList();
                }

                foreach (var contextCallback in callbacks)
                {
                    logging?.Info($"MfDServiceManager: {nameof(ActivationStateChanged)} called for sessionId: {e.SessionId}, port: {e.Port}, activationState: {e.ActivationState}, feature context: {contextCallback.Key}");
                    contextCallback.Value.ActivationStateChanged(e.SessionId, e.Port, e.ActivationState);
                }

                // A deactivation ends every context's use of the service, so its callbacks and
                // subscription counts are dropped.
                if (e.ActivationState == ActivationState.Deactivated)
                {
                    // The collection is cleared after the loop, once every callback has been
                    // notified.
                    lock (callbacksLock)
                    {
                        contextCallbacks.Clear();
                        isListeningToEvents.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Forwards communication errors to every context's callback on this side, using the same
        /// snapshot pattern, but leaves the registrations in place.
        /// </summary>
        private void OnCommunicationError(object? sender, CommunicationErrorEventArgs e)
        {
            if (sessionId == e.SessionId && port == e.Port)
            {
                List<KeyValuePair<string, IMfDServiceCallbacks>> callbacks;
                lock (callbacksLock)
                {
                    callbacks = contextCallbacks.ToList();
                }

                foreach (var contextCallback in callbacks)
                {
                    logging?.Error($"MfDServiceManager: {nameof(CommunicationError)} called for sessionId {e.SessionId}, port: {e.Port}, errorId: {e.ErrorId}, infoMessage: {e.InfoMessage}, recoverable: {e.Recoverable}, feature context: {contextCallback.Key}");
                    contextCallback.Value.CommunicationError(e.SessionId, e.Port, e.ErrorId, e.InfoMessage, e.Recoverable);
                }
            }
        }

        /// <summary>
        /// Delivers each received service event to every registered context on this side, whether
        /// or not that context subscribed to that particular event.
        /// </summary>
        private void OnEventReceived(object? sender, EventReceivedEventArgs e)
        {
            if (sessionId == e.SessionId && port == e.Port)
            {
                List<KeyValuePair<string, IMfDServiceCallbacks>> callbacks;
                lock (callbacksLock)
                {
                    callbacks = contextCallbacks.ToList();
                }

                foreach (var contextCallback in callbacks)
                {
                    logging?.Info($"MfDServiceManager: {nameof(EventReceived)} called for sessionId: {e.SessionId}, port: {e.Port}, eventName: {e.Notification.Name}, feature context: {contextCallback.Key}");
                    contextCallback.Value.EventReceived(e.SessionId, e.Port, e.Notification);
                }
            }
        }
    }
}
