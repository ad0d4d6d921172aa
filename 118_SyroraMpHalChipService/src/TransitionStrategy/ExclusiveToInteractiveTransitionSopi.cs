/*
 * Returns a SOPI chip from exclusive to interactive use by undoing the exclusive setup and
 * building a plain session. Keep-alive is turned off, high-speed mode and the controlled state are
 * exited, and the HI session is closed. The chip accessor is then recreated and, after a readiness
 * wait, a minimal initialization runs and a new HI session opens with the instance's session type.
 * The mode becomes "ConnectedUnlocked" before the final verification. Any failure restores the
 * entry mode and rethrows.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class ExclusiveToInteractiveTransitionSopi : TransitionSopiStrategy
{
    public ExclusiveToInteractiveTransitionSopi(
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
            await ExecutionContext.SetKeepAlivePeriodAsync(TimeSpan.Zero).ConfigureAwait(false);

            await ExitHighSpeedModeAsync().ConfigureAwait(false);

            await ExecutionContext.ExitControlledStateAsync().ConfigureAwait(false);

            await ExecutionContext.CloseHiSessionAsync().ConfigureAwait(false);

            // The old accessor is closed before a new one is created on the same channel.
            await ExecutionContext.ChipChannel.CloseChipAccessor().ConfigureAwait(false);
            await ExecutionContext.ChipChannel.CreateChipAccessor().ConfigureAwait(false);

            await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);

            await ExecutionContext.InitializeMinimalAsync(InstrumentDetails.HiidData).ConfigureAwait(false);

            await ExecutionContext.OpenHiSessionAsync(SessionType).ConfigureAwait(false);
            ExecutionContext.ChipMode = "ConnectedUnlocked";

            await ExecutionContext.VerifyInstrumentAsync(InstrumentDetails.HiidData).ConfigureAwait(false);
        }
        catch (Exception)
        {
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }
}
