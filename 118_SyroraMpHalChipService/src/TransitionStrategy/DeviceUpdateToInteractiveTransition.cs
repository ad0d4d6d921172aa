/*
 * Moves the chip from a device-update session back to interactive use. It sets the keep-alive
 * period, closes the update session with the stored connection options and waits until the
 * instrument is ready. The chip mode becomes "ConnectedUnlocked" only after all of those steps
 * succeed. On any failure the error is logged, the mode captured at entry is put back and the
 * exception is rethrown.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class DeviceUpdateToInteractiveTransition : TransitionSopiStrategy
{
    public DeviceUpdateToInteractiveTransition(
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
        var originalChipMode = ExecutionContext.ChipMode;

        try
        {
            // KeepSopiSession true gives a 2-second keep-alive period, and false gives zero.
            var timeOut = ConnectionOptions.KeepSopiSession ? TimeSpan.FromSeconds(2) : TimeSpan.Zero;
            await ExecutionContext.SetKeepAlivePeriodAsync(timeOut).ConfigureAwait(false);

            await ExecutionContext.CloseUpdateSession(ConnectionOptions).ConfigureAwait(false);

            await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);
            ExecutionContext.ChipMode = "ConnectedUnlocked";
        }
        catch (Exception exception)
        {
            Logger?.Error("DeviceUpdateToInteractiveTransition failed", exception, nameof(TransitionAsync));
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }
}
