/*
 * Disconnects an Aurora chip from exclusive mode by applying the resets the disconnect flags
 * request, then running the base cleanup that closes the connection. Each flag is tested
 * independently, so several flags can trigger several resets in sequence. For example,
 * ClearInstrument together with CleanReinit gives a plain reset followed by a Clean reset. With no
 * flags set, no reset runs and only the cleanup happens.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class ExclusiveToUninitializedTransitionAurora : TransitionStrategyBase
{
    public ExclusiveToUninitializedTransitionAurora(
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
        if (DisconnectOptions.DisconnectFlags != DisconnectFlags.None)
        {
            // Every reset below is issued while GATT disconnects are marked as expected.
            using (MediumSession.ApplyCommunicationErrorFilter(ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
            {
                if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.ClearInstrument))
                {
                    await ExecutionContext.ResetInstrumentAsync().ConfigureAwait(false);
                }

                if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.CleanReinit))
                {
                    await ExecutionContext.ResetInstrumentAsync(ResetType.Clean).ConfigureAwait(false);
                }

                if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.CleanRfInit))
                {
                    // CleanRfInit maps to the clean reset variant that skips radio
                    // reinitialization.
                    await ExecutionContext.ResetInstrumentAsync(ResetType.CleanWithoutReinitializeRadio).ConfigureAwait(false);
                }

                if (DisconnectOptions.DisconnectFlags.HasFlag(DisconnectFlags.Default))
                {
                    await ExecutionContext.ResetInstrumentAsync().ConfigureAwait(false);
                }
            }
        }

        await CleanUpAndCloseConnectionAsync().ConfigureAwait(false);
    }
}
