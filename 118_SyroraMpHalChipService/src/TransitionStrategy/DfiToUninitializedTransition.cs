/*
 * Tears down a connection that may have been opened through DFI. The HI session is closed only
 * when the execution context reports it was opened with DFI. The chip mode is then set to
 * "Initial" and the base cleanup closes the connection.
 */
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class DfiToUninitializedTransition : TransitionStrategyBase
{
    public DfiToUninitializedTransition(
        SessionType sessionType,
        InstrumentDetails instrumentDetails,
        DisconnectOptions disconnectOptions,
        IExecutionContextGeneral executionContext,
        IMediumSession mediumSession,
        IPricePointVerification pricePointVerification,
        ILoggerProvider loggerProvider)
        : base(sessionType, instrumentDetails, disconnectOptions, executionContext, mediumSession, pricePointVerification, loggerProvider)
    {
    }

    public override async Task TransitionAsync()
    {
        if (ExecutionContext.IsSessionOpenedWithDfi)
        {
            await ExecutionContext.CloseHiSessionAsync().ConfigureAwait(false);
        }

        // This is set before the cleanup, so the mode reads "Initial" even if the cleanup call
        // throws.
        ExecutionContext.ChipMode = "Initial";

        await CleanUpAndCloseConnectionAsync().ConfigureAwait(false);
    }
}
