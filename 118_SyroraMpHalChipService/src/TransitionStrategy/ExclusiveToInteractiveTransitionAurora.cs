/*
 * Returns an Aurora chip from exclusive to interactive use. It resets the instrument, reconnects
 * with chip-version verification, reinitializes with the HIID data and waits for readiness, all
 * under a filter that marks GATT disconnects as expected. On failure the error is logged, the
 * entry mode is restored and the exception is rethrown.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class ExclusiveToInteractiveTransitionAurora : TransitionStrategyBase
{
    public ExclusiveToInteractiveTransitionAurora(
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
        var originalChipMode = ExecutionContext.ChipMode;

        try
        {
            using (MediumSession.ApplyCommunicationErrorFilter(ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
            {
                await ExecutionContext.ResetInstrumentAsync().ConfigureAwait(false);

                await ExecutionContext.ReconnectAsync(VerifyInstrumentOptions.ChipVersion).ConfigureAwait(false);

                await ExecutionContext.InitializeAsync(InstrumentDetails.HiidData).ConfigureAwait(false);

                await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);
                // The mode switches before the final verification, so a failed verification still
                // rolls the mode back to its entry value.
                ExecutionContext.ChipMode = "ConnectedUnlocked";

                await ExecutionContext.VerifyInstrumentAsync(InstrumentDetails.HiidData).ConfigureAwait(false);
            }
        }
        catch (Exception exception)
        {
            Logger?.Error("ExclusiveToInteractiveTransition failed", exception, nameof(TransitionAsync));
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }
}
