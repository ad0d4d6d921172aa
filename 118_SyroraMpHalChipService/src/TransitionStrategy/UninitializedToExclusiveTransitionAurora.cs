/*
 * Moves a non-Wfu instrument from uninitialized into an exclusive session. After connecting the
 * medium, it initializes the context with the detected Hiid, waits for readiness, prepares the
 * session under the GattDisconnectsExpected filter and then prepares the connected state. Any
 * exception restores the chip mode recorded after connecting and is rethrown.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.Ninjago;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class UninitializedToExclusiveTransitionAurora : TransitionStrategyBase
{
    public UninitializedToExclusiveTransitionAurora(
       SessionType sessionType,
       InstrumentDetails instrumentDetails,
       DisconnectOptions disconnectOptions,
       IExecutionContextGeneral executionContext,
       IMediumSession mediumSession,
       IPricePointVerification pricePointVerification,
       LoggingInterface.ILoggerProvider loggerProvider)
       : base(sessionType, instrumentDetails, disconnectOptions, executionContext, mediumSession, pricePointVerification, loggerProvider)
    {
    }

    public override async Task TransitionAsync()
    {
        await ExecutionContext.ChipChannel.ConnectMediumConnectionAsync().ConfigureAwait(false);

        // The method itself never assigns the mode, so the restore below undoes only changes made
        // by the calls inside the try. A failure while connecting happens before this and triggers
        // no restore.
        var originalChipMode = ExecutionContext.ChipMode;
        try
        {
            await ExecutionContext.InitializeAsync(InstrumentDetails.HiidData).ConfigureAwait(false);
            await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);

            using (MediumSession.ApplyCommunicationErrorFilter(ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
            {
                await ExecutionContext.PrepareIosSession().ConfigureAwait(false);
            }

            await ExecutionContext.PrepareConnectedHiAsync(InstrumentDetails).ConfigureAwait(false);
        }
        catch (Exception)
        {
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }
}
