/*
 * Reconnects a set of hearing instruments in parallel and classifies the state each one is in
 * afterwards. For each instrument, ReconnectAndValidateAsync disconnects it first if it is still
 * connected and then reconnects with a type taken from the requested protocol. It asks the
 * connection manager to validate the instrument state with arguments that match that type, then
 * combines the answer with the instrument's cached state into a ValidationResult. An exception
 * anywhere in that chain becomes Error for that port only, so the other instruments still finish.
 * The outcomes are matched back to the session's selected instruments by port.
 */
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

/// <summary>
/// A null or empty Instruments makes the command return null, and a null Protocol means a standard
/// reconnect.
/// </summary>
internal sealed record ReconnectCommandParameters(IHearingInstrument[]? Instruments, HearingAidProtocol? Protocol);

/// <summary>
/// Per-port outcome carried from the parallel work to the final join, where Port is the only key.
/// </summary>
internal sealed record InstrumentState(string Port, ValidationResult Validation);

internal sealed class ReconnectCommand : IReconnectCommand
{
    private readonly IHIConnectionManager connectionManager;
    private readonly IAppLogger<ReconnectCommand> logger;

    public ReconnectCommand(IHIConnectionManager connectionManager,
        IAppLogger<ReconnectCommand> appLogger)
    {
        this.connectionManager = connectionManager;
        this.logger = appLogger;
    }

    public CommandPriority Priority => CommandPriority.High;

    /// <summary>
    /// Instruments that were passed in but are not among the session's selected instruments are
    /// dropped by the final join.
    /// </summary>
    public async Task<ReconnectionResult[]?> ExecuteAsync(ISessionState currentSessionState,
        ReconnectCommandParameters param, CancellationToken token)
    {
        // check if instruments is null or empty
        if (param.Instruments is null || param.Instruments.Length is 0)
        {
            this.logger.Information("No instruments provided for reconnection");
            return null;
        }

        // Protocol Is Standard unless explicitly set to Remote
        ReconnectType protocol = GetReconnectType(param.Protocol);

        // Try reconnecting instruments in parallel and validate their hi state
        InstrumentState[] instrumentStates = await param.Instruments.ForEachParallelAsync(instrument =>
            this.ReconnectAndValidateAsync(instrument, currentSessionState.SessionId, protocol));
        return GetReconnectedInstrumentGroup(currentSessionState.SelectedHearingInstruments,
            instrumentStates);
    }

    /// <summary>
    /// Null or any value other than Remote maps to Standard, so only Remote selects Online.
    /// </summary>
    private ReconnectType GetReconnectType(HearingAidProtocol? protocol)
    {
        // Protocol is Standard unless explicitly set to Remote
        return protocol is HearingAidProtocol.Remote
            ? ReconnectType.Online
            : ReconnectType.Standard;
    }

    private async Task<InstrumentState> ReconnectAndValidateAsync(IHearingInstrument instrument, string sessionId,
        ReconnectType protocol)
    {
        // The catch also covers building the validation arguments, including the
        // ArgumentOutOfRangeException for an unknown reconnect type.
        try
        {
            await this.TryReconnectInstrumentAsync(sessionId, instrument, protocol);
            this.logger.Debug("Reconnect succeeded for {port}", instrument.Port);

            ValidateHIStateArgs validationArgs = CreateValidationArguments(instrument, protocol);
            this.logger.Debug("Validating Hi state for {port}", instrument.Port);
            // This is reached only after the reconnect completed without throwing.
            var stateResult = await this.connectionManager.ValidateHIStateAsync(sessionId, instrument.Port, validationArgs);
            this.logger.Information("Results of validation of Hi state for {port}, Success={success}", instrument.Port,
                stateResult.Success);
            ValidationResult validationResult = ValidateStateResult(stateResult, instrument, protocol);
            return new InstrumentState(instrument.Port, validationResult);
        }
        catch (Exception ex)
        {
            this.logger.Error(ex, "Reconnect failed for {port}", instrument.Port);
            return new InstrumentState(instrument.Port, ValidationResult.Error);
        }
    }

    private async Task TryReconnectInstrumentAsync(string sessionId, IHearingInstrument instrument,
        ReconnectType protocol)
    {
        // The state is read first so that a disconnect is attempted only for an instrument that
        // still reports Connected.
        ConnectionState connectionState = this.connectionManager.GetConnectionState(sessionId, instrument.Port);
        // In case the HI is still connected, try to disconnect before reconnecting
        if (connectionState is ConnectionState.Connected)
        {
            // TryDisconnectAsync logs and swallows its own failures, so the reconnect below is
            // still attempted after a failed disconnect.
            await this.TryDisconnectAsync(sessionId, instrument.Port);
        }

        await this.connectionManager.ReconnectAsync(sessionId, instrument.Port, protocol);
    }

    private async Task TryDisconnectAsync(string sessionId, string port)
    {
        try
        {
            this.logger.Information("Trying to disconnect from {port}", port);
            // From H3.11 Disconnect option is not used, so we set it to default
            await this.connectionManager.DisconnectAsync(sessionId, port, DisconnectOption.Default);
        }
        catch (Exception e)
        {
            this.logger.Error(e, "Failed to disconnect from {port}", port);
        }
    }

    /// <summary>
    /// A standard reconnect identifies the device by serial number, while an online one uses the
    /// fitting id, version and software revision. A missing FittingId is sent as Guid.Empty.
    /// </summary>
    private static ValidateHIStateArgs CreateValidationArguments(IHearingInstrument instrument,
        ReconnectType protocol)
    {
        switch (protocol)
        {
            case ReconnectType.Standard:
            {
                return new ValidateHIStateArgs()
                {
                    SerialNumber = instrument.IdentificationData.SerialNumber,
                    ReconnectType = protocol,
                };
            }
            case ReconnectType.Online:
            {
                return new ValidateHIStateArgs
                {
                    FittingId = instrument.IdentificationData.FittingId ?? Guid.Empty,
                    HiidVersion = instrument.Version,
                    SoftwareRevisionString = instrument.IdentificationData.SoftwareRevisionString,
                    ReconnectType = protocol,
                };
            }
            default:
                throw new ArgumentOutOfRangeException(nameof(protocol), protocol, null);
        }
    }

    /// <summary>
    /// Worked cases: Success false with IncompleteRemoteFitting true gives
    /// FailedIncompleteRemoteFitting, and false or null gives Failed. Success true with Standard
    /// goes to the cached check. With Online, AppState NoApp goes to the cached check and any other
    /// AppState gives Failed.
    /// </summary>
    private static ValidationResult ValidateStateResult(ValidateHIStateResult stateResult,
        IHearingInstrument instrument,
        ReconnectType reconnectType)
    {
        if (stateResult.Success is false)
        {
            return stateResult.IncompleteRemoteFitting is true ? ValidationResult.FailedIncompleteRemoteFitting :
                ValidationResult.Failed;
        }

        if (stateResult.AppState is HIAppStateValidationResult.NoApp ||
            reconnectType is ReconnectType.Standard)
        {
            return ValidateCachedAppState(instrument);
        }

        return ValidationResult.Failed;
    }

    /// <summary>
    /// Only the instrument object held in the session is inspected here, with no further device
    /// call. Either an incomplete fitting session or an update state is enough to fail.
    /// </summary>
    private static ValidationResult ValidateCachedAppState(IHearingInstrument instrument)
    {
        return instrument.IsIncompleteFittingSession() || instrument.IsInUpdateState()
            ? ValidationResult.Failed
            : ValidationResult.Success;
    }

    /// <summary>
    /// The join works as an inner join on Port: a selected instrument with no matching state is
    /// left out, and duplicate ports would produce one result per matching pair.
    /// </summary>
    private ReconnectionResult[] GetReconnectedInstrumentGroup(InstrumentsGroup instruments,
        InstrumentState[] states)
    {
        return instruments.GetHearingInstruments().Join(states,
            outer => outer.Port,
            inner => inner.Port,
            (instrument, state) =>
                new ReconnectionResult(instrument, state.Validation)).ToArray();
    }
}
