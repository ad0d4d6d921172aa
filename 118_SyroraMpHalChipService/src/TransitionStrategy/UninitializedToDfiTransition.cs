using System.Threading.Tasks;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy
{
    using ChipService;

    /// <summary>
    /// Connects an instrument in Dfi mode. This works even when no instrument was detected, as long
    /// as connection options supply a target Hiid.
    /// </summary>
    internal class UninitializedToDfiTransition : TransitionSopiStrategy
    {
        public UninitializedToDfiTransition(SessionType sessionType, InstrumentDetails instrumentDetails, ConnectionOptions connectionOptions, DisconnectOptions disconnectOptions, IExecutionContextGeneral executionContext,
            IMediumSession mediumSession,
            IPricePointVerification pricePointVerification,
            LoggingInterface.ILoggerProvider loggerProvider)
            : base(sessionType, instrumentDetails, connectionOptions, disconnectOptions, executionContext, mediumSession, pricePointVerification, loggerProvider)
        {
        }

        override public async Task TransitionAsync()
        {
            await ExecutionContext.ChipChannel.ConnectMediumConnectionAsync().ConfigureAwait(false);

            // The Hiid from connection options takes precedence over the detected Hiid. Throws
            // when neither is present, before the mode is touched.
            var hiid = ConnectionOptions?.TargetHiid ?? InstrumentDetails?.HiidData ??
                       throw new ChipServiceException($"No instrument detected on port {ExecutionContext.Port}, and no {nameof(ConnectionOptions.TargetHiid)} supplied with {nameof(ConnectionOptions)}");

            // Captured before the mode is set to Dfi, so the catch block below restores the mode
            // from before the transition.
            var previousChipMode = ExecutionContext.ChipMode;
            ExecutionContext.ChipMode = ChipMode.Dfi;

            try
            {
                // Readiness is awaited before initializing, which is the reverse of the order used
                // by the other connect transitions.
                await ExecutionContext.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.DfiAllowed, false).ConfigureAwait(false);
                await ExecutionContext.InitializeAsync(hiid).ConfigureAwait(false);
                await ExecutionContext.IdentifyAsync().ConfigureAwait(false);
            }
            catch
            {
                ExecutionContext.ChipMode = previousChipMode;
                throw;
            }
        }
    }
}
