/*
 * Wraps another SOPI transition and, after it finishes, may cycle the chip into and back out of
 * high-speed programming mode. The wrapped transition runs first, and the chip mode is captured
 * only afterwards, so a later failure restores the mode that transition left rather than the one
 * before it. The cycle runs only when the detect information holds "None" under the DFU
 * update-status key. Each half starts a mode-change request and hands it to the base helper. When
 * that reports true, the chip reconnects, waits for readiness, reopens the update session and
 * repeats the request.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

/// <summary>
/// Decorates transition strategy adding possibility to disable packet streaming.
/// </summary>
internal class DfuDisableStreamingTransitionDecorator : TransitionSopiStrategy
{
    /// <summary>
    /// The wrapped strategy, whose transition is awaited before anything this decorator adds.
    /// </summary>
    private readonly TransitionSopiStrategy transition;

    public DfuDisableStreamingTransitionDecorator(
        TransitionSopiStrategy transition,
        SessionType sessionType,
        InstrumentDetails instrumentDetails,
        ConnectionOptions connectionOptions,
        DisconnectOptions disconnectOptions,
        IExecutionContextGeneral executionContext,
        IMediumSession mediumSession,
        IPricePointVerification pricePointVerification,
        ILoggerProvider loggerProvider)
        : base(sessionType, instrumentDetails, connectionOptions, disconnectOptions, executionContext, mediumSession, pricePointVerification, loggerProvider)
    {
        this.transition = transition;
    }

    public override async Task TransitionAsync()
    {
        await transition.TransitionAsync().ConfigureAwait(false);

        var previousChipMode = ExecutionContext.ChipMode;

        try
        {
            var deviceState = RetrieveDeviceState(InstrumentDetails.DetectInformation);
            // A missing key or a non-string value yields an empty string, so only an explicit
            // "None" status triggers the enter-then-exit cycle.
            if (deviceState == "None")
            {
                // Enter comes before exit, so the cycle finishes with the exit request.
                await EnterHighSpeedMode(InstrumentDetails.GetSerialNumber()).ConfigureAwait(false);
                await ExitHighSpeedMode(InstrumentDetails.GetSerialNumber()).ConfigureAwait(false);
            }
        }
        catch
        {
            ExecutionContext.ChipMode = previousChipMode;
            throw;
        }
    }

    private async Task ExitHighSpeedMode(string serialNumber)
    {
        // The using block marks GATT disconnects as expected only for the mode change, the
        // reconnect and the repeated request.
        using (MediumSession.ApplyCommunicationErrorFilter(ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
        {
            // The exit request is started here and its task is passed to the helper. A true result
            // leads to a reconnect with a reinitialized chip accessor, a readiness wait, a fresh
            // update session and a second exit request.
            var checkResult = await TryToChangeHighSpeedProgrammingModeAsync(ExecutionContext.ExitHighSpeedProgrammingModeAsync()).ConfigureAwait(false);
            if (checkResult)
            {
                await ExecutionContext.ReconnectAndInitializeChipAccessorAsync().ConfigureAwait(false);

                await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);

                // The update session is reopened on the new connection before the mode request is
                // sent again.
                await OpenUpdateSession(serialNumber).ConfigureAwait(false);

                await ExecutionContext.ExitHighSpeedProgrammingModeAsync().ConfigureAwait(false);
            }
        }
    }

    private async Task EnterHighSpeedMode(string serialNumber)
    {
        using (MediumSession.ApplyCommunicationErrorFilter(ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
        {
            // This mirrors ExitHighSpeedMode using the enter request, passing true both times.
            var checkResult = await TryToChangeHighSpeedProgrammingModeAsync(ExecutionContext.EnterHighSpeedProgrammingModeAsync(true)).ConfigureAwait(false);
            if (checkResult)
            {
                await ExecutionContext.ReconnectAndInitializeChipAccessorAsync().ConfigureAwait(false);

                await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);

                await OpenUpdateSession(serialNumber).ConfigureAwait(false);

                await ExecutionContext.EnterHighSpeedProgrammingModeAsync(true).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Reads the update status from the detect information and returns string.Empty, not null, when
    /// the key is absent or the value is not a string.
    /// </summary>
    private string RetrieveDeviceState(System.Collections.Generic.IReadOnlyDictionary<string, object> data)
    {
        if (data.TryGetValue("AppState.DFU.UpdateStatus", out object? status))
        {
            if (status is string state)
            {
                return state;
            }
        }

        return string.Empty;
    }

    private async Task OpenUpdateSession(string serialNumber)
    {
        // Splits the serial number into format and number parts, which SerialNumberHelper.Combine
        // joins for the command payload.
        var parsedSerialNumber = new PreConnection.SerialNumber(serialNumber);

        // Sends the open-session command with the update token bytes, this session's private
        // client token, today's UTC date, the session's application id and the recombined serial
        // number.
        await ExecutionContext.ExecuteHiCommandAsync("dfu_server.open_update_session", new Dictionary<string, object>
        {
            { "update_token", ConnectionOptions.UpdateToken.ToByteArray() },
            { "private_client_token", ExecutionContext.SessionPrivateToken },
            { "last_update_time", ByteBuffer.FromDate(DateTime.UtcNow.Date) },
            { "software_application_id", MediumSession.SessionData.ApplicationId },
            { "serial_number", SerialNumberHelper.Combine(parsedSerialNumber.Format, parsedSerialNumber.Number) },
        }).ConfigureAwait(false);
    }
}
