/*
 * Disconnects a SOPI chip from exclusive mode by choosing one action from the disconnect flags,
 * then running the base cleanup. Unlike the Aurora variant, the flags are checked in priority
 * order and only the first match acts: UpdateComplete, then ClearInstrument, CleanReinit and
 * CleanRfInit. When none of those is set, the chip leaves the controlled state and high-speed mode
 * as the flags request, keep-alive is turned off and the HI session is closed. With no flags at
 * all, only the cleanup runs.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class ExclusiveToUninitializedTransitionSopi : TransitionSopiStrategy
{
    public ExclusiveToUninitializedTransitionSopi(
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
        if (DisconnectOptions.DisconnectFlags != DisconnectFlags.None)
        {
            if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.UpdateComplete))
            {
                // UpdateComplete takes precedence over the reset flags. For example,
                // UpdateComplete with ClearInstrument sends only the shelf-mode command.
                await ExecutionContext.ExecuteHiCommandAsync("session.enter_shelf_mode").ConfigureAwait(false);
            }
            else if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.ClearInstrument))
            {
                await ExecutionContext.ResetInstrumentAsync().ConfigureAwait(false);
            }
            else if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.CleanReinit))
            {
                await ExecutionContext.ResetInstrumentAsync(ResetType.Clean).ConfigureAwait(false);
            }
            else if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.CleanRfInit))
            {
                await ExecutionContext.ResetInstrumentAsync(ResetType.CleanWithoutReinitializeRadio).ConfigureAwait(false);
            }
            else
            {
                // Default requests both exits, so it behaves like ExitControlledState plus
                // ExitHighSpeedMode.
                if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.ExitControlledState) ||
                    DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.Default))
                {
                    await ExecutionContext.ExitControlledStateAsync().ConfigureAwait(false);
                }

                if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.ExitHighSpeedMode) ||
                    DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.Default))
                {
                    await ExitHighSpeedModeAsync().ConfigureAwait(false);
                }

                // These two steps run whichever exit flags are set, as long as no reset or shelf
                // flag took precedence.
                await ExecutionContext.SetKeepAlivePeriodAsync(TimeSpan.Zero).ConfigureAwait(false);
                await ExecutionContext.CloseHiSessionAsync().ConfigureAwait(false);
            }
        }

        await CleanUpAndCloseConnectionAsync().ConfigureAwait(false);
    }
}
