/*
 * Brings a SoPi chip from Uninitialized into the exclusive connection. It opens the medium
 * connection and runs the price-point verification. It then initializes the execution context,
 * waits for the instrument, sets the keep-alive period, opens an HI session, prepares the
 * connected instrument and enters high-speed mode, in that order. If any step inside the try block
 * fails, the chip mode captured beforehand is put back and the exception is rethrown.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

/// <summary>
/// Handles the Uninitialized <-> Exclusive state transition for the SoPi chip.
/// </summary>
internal class UninitializedToExclusiveTransitionSopi : TransitionSopiStrategy
{
    public UninitializedToExclusiveTransitionSopi(SessionType sessionType, InstrumentDetails instrumentDetails, ConnectionOptions connectionOptions, DisconnectOptions disconnectOptions,
        IExecutionContextGeneral executionContext, IMediumSession mediumSession, IPricePointVerification pricePointVerification, ILoggerProvider loggerProvider) : base(sessionType, instrumentDetails, connectionOptions, disconnectOptions, executionContext, mediumSession,
        pricePointVerification, loggerProvider)
    {
    }

    public override async Task TransitionAsync()
    {
        await ExecutionContext.ChipChannel.ConnectMediumConnectionAsync().ConfigureAwait(false);

        PricePointVerification.Verify(InstrumentDetails);
        // Captured after the medium connection and the price-point check, so failures in those two
        // steps propagate without touching ChipMode.
        var originalChipMode = ExecutionContext.ChipMode;

        try
        {
            await ExecutionContext.InitializeAsync(InstrumentDetails.HiidData).ConfigureAwait(false);
            await ExecutionContext.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.InstrumentType, true).ConfigureAwait(false);
            await ExecutionContext.SetKeepAlivePeriodAsync(KeepAlivePeriod).ConfigureAwait(false);
            await ExecutionContext.OpenHiSessionAsync(SessionType).ConfigureAwait(false);

            // When the connection is requested locked, no prepare package is expected: for
            // example, EnterLocked true passes false.
            var expectPreparePackageReceived = !ConnectionOptions.EnterLocked;
            await ExecutionContext.PrepareConnectedHiAsync(InstrumentDetails, expectPreparePackageReceived).ConfigureAwait(false);
            await EnterHighSpeedModeAsync().ConfigureAwait(false);
        } // Preserve current exception if one is thrown in the catch-block
#pragma warning disable CA1031 // Do not catch general exception types
        catch (Exception)
#pragma warning restore CA1031 // Do not catch general exception types
        {
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }
}
