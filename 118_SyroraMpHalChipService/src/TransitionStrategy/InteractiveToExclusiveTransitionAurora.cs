/*
 * Moves an Aurora chip from interactive to exclusive use. It throws ChipServiceException before
 * touching the chip unless the mode is "ConnectedUnlocked". It then initializes with the HIID data
 * and waits for readiness. Next it prepares the session while GATT disconnects are marked as
 * expected, and prepares the connected HI state with false as its flag. A failure restores the
 * entry mode, which the precondition fixes as "ConnectedUnlocked", and rethrows.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class InteractiveToExclusiveTransitionAurora : TransitionStrategyBase
{
    internal InteractiveToExclusiveTransitionAurora(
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
        if (ExecutionContext.ChipMode != "ConnectedUnlocked")
        {
            throw new ChipServiceException("Unexpected chipMode found. Actual: " + ExecutionContext.ChipMode + ", expected: ConnectedUnlocked");
        }

        var originalChipMode = ExecutionContext.ChipMode;

        try
        {
            await ExecutionContext.InitializeAsync(InstrumentDetails.HiidData).ConfigureAwait(false);

            await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);

            using (MediumSession.ApplyCommunicationErrorFilter(ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
            {
                await ExecutionContext.PrepareIosSession().ConfigureAwait(false);
            }

            await ExecutionContext.PrepareConnectedHiAsync(InstrumentDetails, false).ConfigureAwait(false);
        }
        catch (Exception)
        {
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }
}
