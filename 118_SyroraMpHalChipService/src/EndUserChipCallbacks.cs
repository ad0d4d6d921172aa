/*
 * Forwards chip callback notifications over a remote assistance transport as named HAL function
 * packages. Each forwarding method builds a base package holding the current logging scope's
 * trigger and trace id plus the port, and names the package after itself. It then packs its values
 * as typed arguments, maps the port to a channel id through the channel selector, and sends
 * without awaiting. A failed send is only logged as a warning. Bluetooth connection, bonding and
 * characteristic callbacks send nothing, and medium reassignment completes at once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Cbor;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// EndUserChipCallbacks used for Gateway to communicate with EndUsers. It is not a part of Remote Assistance specific functionality.
/// </summary>
internal class EndUserChipCallbacks : IChipCallbacks
{
    private readonly IRemoteAssistanceTransport transport;
    private readonly ChannelSelector channelSelector;
    private readonly ILogger? logger;

    public EndUserChipCallbacks(IRemoteAssistanceTransport transport, ChannelSelector channelSelector, ILoggerProvider? loggerProvider)
    {
        this.transport = transport;
        this.channelSelector = channelSelector;

        // The logger is named after the runtime type, so a subclass would log under its own name.
        logger = loggerProvider?.GetLogger(GetType().ToString());
    }

    public void CommunicationError(string sessionId, string? port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation? additionalErrorInformation)
    {
        var halPackage = CreateBasePackage(port);
        halPackage.Name = nameof(CommunicationError);
        halPackage.Arguments = new FunctionArgument[]
        {
            new StringFunctionArgument { Value = errorId },
            new StringFunctionArgument { Value = infoMessage },
            new BooleanFunctionArgument { Value = recoverable },
        };

        // A null or empty port goes to the fixed "HalDetectPort" channel without asking the
        // selector; the other callbacks hand their port straight to the selector.
        var portOrDefault = string.IsNullOrEmpty(port) ? "HalDetectPort" : channelSelector.ObtainChannelId(port);

        // Fire-and-forget: the continuation runs only when the send faults, on the default
        // scheduler and with no cancellation, and it just logs t.Exception, so the caller never
        // sees the failure.
        transport.SendAsync(halPackage, portOrDefault, "Failed to inform about communication error").ContinueWith(
            t =>
            {
                logger?.Warn("An error occurred when raising the callbacks for method 'CommunicationError'.", t.Exception, nameof(CommunicationError));
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
    }

    public void CommunicationStatesChanged(string sessionId, string? port, CommunicationStates communicationState)
    {
        var halPackage = CreateBasePackage(port);
        halPackage.Name = nameof(CommunicationStatesChanged);
        halPackage.Arguments = new FunctionArgument[]
        {
            new CommunicationStatesFunctionArgument { Value = communicationState },
        };

        // Unlike CommunicationError, there is no fallback for a null or empty port here; the value
        // is passed to the selector as it stands.
        var portOrDefault = channelSelector.ObtainChannelId(port);

        transport.SendAsync(halPackage, portOrDefault, "Failed to inform about communication state change").ContinueWith(
            t => { logger?.Warn("An error occurred when raising the callbacks for method 'CommunicationError'.", t.Exception, nameof(CommunicationStatesChanged)); },
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
    }

    public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)
    {
        var halPackage = CreateBasePackage(port);
        halPackage.Name = nameof(ConnectionStateChanged);
        halPackage.Arguments = new FunctionArgument[]
        {
            new ConnectionStateFunctionArgument { Value = connectionState },
        };

        var portOrDefault = channelSelector.ObtainChannelId(port);

        transport.SendAsync(halPackage, portOrDefault, "Failed to inform about connection state change").ContinueWith(
            t => { logger?.Warn("An error occurred when raising the callbacks for method 'CommunicationError'.", t.Exception, nameof(ConnectionStateChanged)); },
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
    }

    public void ProgramChanged(string sessionId, string port, string program)
    {
        var halPackage = CreateBasePackage(port);
        halPackage.Name = nameof(ProgramChanged);
        halPackage.Arguments = new FunctionArgument[]
        {
            new StringFunctionArgument { Value = program },
        };

        var portOrDefault = channelSelector.ObtainChannelId(port);

        transport.SendAsync(halPackage, portOrDefault, "Failed to inform about program change").ContinueWith(
            t => { logger?.Warn("An error occurred when raising the callbacks for method 'ProgramChanged'.", t.Exception, nameof(ProgramChanged)); },
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
    }

    /// <summary>
    /// Nothing is forwarded for this callback or for the two below it.
    /// </summary>
    public void BleConnectionStateChanged(string sessionId, string port, bool connected)
    {
    }

    public void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond)
    {
    }

    public void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue)
    {
    }

    public void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object> output)
    {
        // The output dictionary is CBOR-encoded and then Base64-encoded so that the binary payload
        // fits in a string argument.
        var bytes = CborSerializer.Serialize(output);
        var base64 = Convert.ToBase64String(bytes);

        var halPackage = CreateBasePackage(port);
        halPackage.Name = nameof(EventReceived);
        // The receiver reads arguments by position: service id, event id, sequence number, then
        // the payload; the two byte values are widened to int.
        halPackage.Arguments = new FunctionArgument[]
        {
            new IntFunctionArgument { Value = serviceId },
            new IntFunctionArgument { Value = eventId },
            new IntFunctionArgument { Value = sequenceNumber },
            new StringFunctionArgument { Value = base64 },
        };

        var portOrDefault = channelSelector.ObtainChannelId(port);

        transport.SendAsync(halPackage, portOrDefault, "Failed to inform about received event").ContinueWith(
            t => { logger?.Warn("An error occurred when raising the callbacks for method 'EventReceived'.", t.Exception, nameof(EventReceived)); },
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
    }

    public Task MediumReassigned(string sessionId)
    {
        // There is no work to do here, so an already completed task is returned.
        return Task.CompletedTask;
    }

    private HalFunctionPackage CreateBasePackage(string? port)
    {
        // With no logger the scope is null, leaving Trigger null and the trace id at 0.
        var loggingScope = logger?.GetScope();
        return new HalFunctionPackage
        {
            Trigger = loggingScope?.Trigger,
            RemoteTraceId = loggingScope?.TraceId ?? 0,
            Port = port!,
        };
    }
}
