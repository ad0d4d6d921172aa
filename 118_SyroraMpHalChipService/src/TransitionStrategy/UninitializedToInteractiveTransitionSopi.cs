/*
 * Brings a SoPi chip from Uninitialized into the ConnectedUnlocked interactive mode, either as a
 * fresh connection or as a reconnection chosen from the inherited ConnectionOptions. A fresh
 * connection opens the medium, runs the price-point verification, waits for the instrument,
 * initializes minimally with HIID data and opens an HI session. It then sets ChipMode and only
 * afterwards verifies the instrument. A reconnection accepts only the CriticalUpdate type, and
 * only on the Ninjago1 programming protocol. On any failure inside either try block, the earlier
 * ChipMode is restored and the exception rethrown.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

/// <summary>
/// Handles the Uninitialized <-> ConnectedUnlocked state transition for the SoPi chip.
/// </summary>
internal class UninitializedToInteractiveTransitionSopi : TransitionSopiStrategy
{
    public UninitializedToInteractiveTransitionSopi(SessionType sessionType, InstrumentDetails instrumentDetails, ConnectionOptions? connectionOptions, DisconnectOptions disconnectOptions,
        IExecutionContextGeneral executionContext, IMediumSession mediumSession, IPricePointVerification pricePointVerification, ILoggerProvider loggerProvider) : base(sessionType, instrumentDetails, connectionOptions, disconnectOptions, executionContext, mediumSession,
        pricePointVerification,
        loggerProvider)
    {
    }

    public override async Task TransitionAsync()
    {
        if (IsReconnection())
        {
            await Reconnect().ConfigureAwait(false);
        }
        else
        {
            await Connect().ConfigureAwait(false);
        }
    }

    private async Task Connect()
    {
        await ExecutionContext.ChipChannel.ConnectMediumConnectionAsync().ConfigureAwait(false);

        // The price-point check comes before the mode is captured, so a failure here leaves
        // ChipMode untouched and skips the restore.
        PricePointVerification.Verify(InstrumentDetails);
        var originalChipMode = ExecutionContext.ChipMode;
        try
        {
            // Readiness is awaited before the minimal initialization, the reverse of the Aurora
            // version.
            await ExecutionContext.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.InstrumentType, true).ConfigureAwait(false);
            await ExecutionContext.InitializeMinimalAsync(InstrumentDetails.HiidData).ConfigureAwait(false);
            await ExecutionContext.OpenHiSessionAsync(SessionType).ConfigureAwait(false);
            // ChipMode is set before VerifyInstrumentAsync, so a failed verification is undone by
            // the catch, which puts back the captured mode.
            ExecutionContext.ChipMode = "ConnectedUnlocked";
            await ExecutionContext.VerifyInstrumentAsync(InstrumentDetails.HiidData).ConfigureAwait(false);
        } // Preserve current exception if one is thrown in the catch-block
#pragma warning disable CA1031 // Do not catch general exception types
        catch (Exception)
#pragma warning restore CA1031 // Do not catch general exception types
        {
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }

    private async Task Reconnect()
    {
        // SkipRetry is set for the reconnect medium connection, while Connect uses the
        // parameterless overload. No price-point check is made on this path.
        var connectOptions = new ConnectOptions { SkipRetry = true };
        await ExecutionContext.ChipChannel.ConnectMediumConnectionAsync(connectOptions).ConfigureAwait(false);
        var originalChipMode = ExecutionContext.ChipMode;
        try
        {
            await ExecutionContext.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.InstrumentType, true).ConfigureAwait(false);

            switch (ConnectionOptions?.ReconnectType)
            {
                // DeviceUpdate is rejected here, although the Aurora version accepts only that
                // type. The exception is caught below, logged, and rethrown after ChipMode is
                // restored.
                case ReconnectType.DeviceUpdate:
                    Logger?.Debug(()=> $"Invalid ReconnectType: {ConnectionOptions?.ReconnectType}, expected: {ReconnectType.CriticalUpdate}");
                    throw new ChipServiceException($"Invalid ReconnectType: {ConnectionOptions?.ReconnectType}, expected: {ReconnectType.CriticalUpdate}");
                case ReconnectType.CriticalUpdate:
                    ProgrammingProtocolVersions programmingProtocol = ExecutionContext.GetProgrammingProtocolVersion();
                    // Example: a CriticalUpdate reconnect on any protocol other than Ninjago1
                    // throws before InitializeMinimalAsync, so no initialization or mode change
                    // happens.
                    if (programmingProtocol != ProgrammingProtocolVersions.Ninjago1)
                    {
                        Logger?.Debug(()=> $"Invalid ProgrammingProtocolVersion: {programmingProtocol}, expected: {ProgrammingProtocolVersions.Ninjago1}");
                        throw new ChipServiceException($"Invalid ProgrammingProtocolVersion: {programmingProtocol}, expected: {ProgrammingProtocolVersions.Ninjago1}");
                    }
                    await ExecutionContext.InitializeMinimalAsync().ConfigureAwait(false);
                    ExecutionContext.ChipMode = "ConnectedUnlocked";
                    Logger?.Debug(() => $"Reconnect done: {ConnectionOptions.ReconnectType}");
                    break;
                default:
                    Logger?.Debug(()=> $"Invalid ReconnectType: {ConnectionOptions?.ReconnectType}, expected: {ReconnectType.CriticalUpdate}");
                    throw new ChipServiceException($"Invalid ReconnectType: {ConnectionOptions?.ReconnectType}, expected: {ReconnectType.CriticalUpdate}");
            }
        } // Preserve current exception if one is thrown in the catch-block
#pragma warning disable CA1031 // Do not catch general exception types
        catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
        {
            Logger?.Debug(() => "Reconnect failed: " + ex.Message);
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }

    /// <summary>
    /// ReconnectType None, or no options at all, selects Connect; every other value goes to
    /// Reconnect, where only CriticalUpdate can succeed.
    /// </summary>
    private bool IsReconnection() => ConnectionOptions is not null && ConnectionOptions.ReconnectType != ReconnectType.None;
}
