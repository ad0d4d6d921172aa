/*
 * Handles incoming remote-assistance packages and republishes their effects as .NET events. Each
 * package goes to a function executer the selector picks for it, which runs inside an optional
 * trace logging scope. The executer receives this instance, so it can call the Raise methods to
 * notify subscribers of program, connection, error, state and event-data changes. Every event args
 * object is built with null as its first constructor argument.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService;

internal class RemoteAssistanceHcpPublisher : IRemoteAssistanceHcpPublisher
{
    private readonly IFunctionExecuterSelector<IRemoteAssistanceHcpPublisher> selector;
    private readonly ILogger? logger;

    internal RemoteAssistanceHcpPublisher(IFunctionExecuterSelector<IRemoteAssistanceHcpPublisher> selector, ILoggerProvider? loggerProvider)
    {
        this.selector = selector;
        this.logger = loggerProvider?.GetLogger<RemoteAssistanceHcpPublisher>();
    }

    public event EventHandler<ProgramChangedEventArgs>? ProgramChanged;
    public event EventHandler<ConnectionStateChangedEventArgs>? ConnectionStateChanged;
    public event EventHandler<CommunicationErrorEventArgs>? CommunicationError;
    public event EventHandler<CommunicationStatesChangedEventArgs>? CommunicationStateChanged;
    public event EventHandler<EventDataReceivedEventArgs>? EventReceived;

    public async Task ReceivePackageAsync(object sender, ReceivePackageAsyncEventArgs eventArgs)
    {
        // The selector is used without a null check, so it must be supplied. The factory passes
        // one in.
        var functionExecuter = selector.GetFunctionExecuter(eventArgs.ReceivePackage);
        if (functionExecuter == null)
        {
            return;
        }
        // Same scope rule as for the package handler: a positive RemoteTraceId and a non-null
        // Trigger are both required.
        LoggingScope? scope = eventArgs.ReceivePackage.RemoteTraceId > 0 && eventArgs.ReceivePackage.Trigger != null
            ? new LoggingScope(
                eventArgs.ReceivePackage.RemoteTraceId,
                eventArgs.ReceivePackage.Trigger,
                eventArgs.ReceivePackage.Port)
            : null;

        using var _ = logger?.SetScopedContext(scope);
        var functionContext = new FunctionContext()
        {
            OriginalPayload = eventArgs.OriginalPayload,
            OriginalPackage = eventArgs.ReceivePackage,
        };


        // ResponsePackage and IsHandled are set only after the executer finishes. If it throws,
        // both stay unchanged.
        eventArgs.ResponsePackage = await functionExecuter.ExecuteAsync(functionContext, this).ConfigureAwait(false);
        eventArgs.IsHandled = true;
    }

    /// <summary>
    /// Shares the CommunicationError event with RaiseCommunicationError but passes the caller's
    /// sender through instead of this. Subscribers can therefore tell the two sources apart by
    /// sender.
    /// </summary>
    public void OnCloudCommunicationError(object sender, string port, string errorId, string infoMessage, bool recoverable)
    {
        CommunicationError?.Invoke(sender, new CommunicationErrorEventArgs(null, port, errorId, infoMessage, recoverable, null));
    }

    /// <summary>
    /// Every Raise method uses null-conditional invocation, so raising with no subscribers is a
    /// no-op.
    /// </summary>
    public void RaiseProgramChangedEvent(string port, string program)
    {
        ProgramChanged?.Invoke(this, new ProgramChangedEventArgs(null, port, program));
    }

    public void RaiseConnectionStateChanged(string port, ConnectionState connectionState)
    {
        ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs(null, port, connectionState));
    }
    public void RaiseCommunicationError(string port, string errorId, string infoMessage, bool recoverable)
    {
        CommunicationError?.Invoke(this, new CommunicationErrorEventArgs(null, port, errorId, infoMessage, recoverable, null));
    }

    public void RaiseCommunicationStatesChanged(string port, CommunicationStates communicationState)
    {
        CommunicationStateChanged?.Invoke(this, new CommunicationStatesChangedEventArgs(null, port, communicationState));
    }

    /// <summary>
    /// Unlike the other Raise methods, this one fills the event args through an object initializer.
    /// The byte-typed eventId and sequenceNumber limit both to 0–255.
    /// </summary>
    public void RaiseEventReceived(string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object?> output)
    {
        EventReceived?.Invoke(this, new EventDataReceivedEventArgs
        {
            Port = port,
            ServiceId = serviceId,
            EventId = eventId,
            SequenceNumber = sequenceNumber,
            Output = output
        });
    }
}
