/*
 * Moves a SOPI chip from interactive to exclusive use. Before any chip step runs, it requires mode
 * "ConnectedUnlocked" and a passing price-point verification. It then initializes with the HIID
 * data, waits for readiness and sets the base keep-alive period. A new HI session opens only when
 * the context says one is needed for exclusive programming. Finally it prepares the connected HI
 * state and enters high-speed mode. A failure in those steps restores the entry mode and rethrows.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class InteractiveToExclusiveTransitionSopi : TransitionSopiStrategy
{
    internal InteractiveToExclusiveTransitionSopi(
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
    }

    public override async Task TransitionAsync()
    {
        if (ExecutionContext.ChipMode != "ConnectedUnlocked")
        {
            throw new ChipServiceException("Unexpected chipMode found. Actual: " + ExecutionContext.ChipMode + ", expected: ConnectedUnlocked");
        }

        PricePointVerification.Verify(InstrumentDetails);

        var originalChipMode = ExecutionContext.ChipMode;

        try
        {
            await ExecutionContext.InitializeAsync(InstrumentDetails.HiidData).ConfigureAwait(false);

            await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);

            await ExecutionContext.SetKeepAlivePeriodAsync(KeepAlivePeriod).ConfigureAwait(false);

            if (ExecutionContext.IsNewSessionRequired(SessionType.ExclusiveProgramming))
            {
                await ExecutionContext.OpenHiSessionAsync(SessionType).ConfigureAwait(false);
            }

            // The flag is inverted: EnterLocked true passes false to PrepareConnectedHiAsync, and
            // EnterLocked false passes true.
            var includeEnterLocked = !ConnectionOptions.EnterLocked;

            await ExecutionContext.PrepareConnectedHiAsync(InstrumentDetails, includeEnterLocked).ConfigureAwait(false);

            // No serial number is passed here.
            await EnterHighSpeedModeAsync(null).ConfigureAwait(false);
        }
        catch (Exception)
        {
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }
}
