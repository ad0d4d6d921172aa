/*
 * Takes a Wfu instrument from the interactive state to uninitialized. The open session on the
 * execution context is closed first, and then the base cleanup disconnects the medium and
 * uninitializes the context.
 */
namespace Syrora.MpHal.ChipService.TransitionStrategy
{
    using System.Threading.Tasks;

    internal class InteractiveToUninitializedTransitionSopi : TransitionSopiStrategy
    {
        public InteractiveToUninitializedTransitionSopi(SessionType sessionType, InstrumentDetails instrumentDetails, ConnectionOptions connectionOptions, DisconnectOptions disconnectOptions, IExecutionContextGeneral executionContext, IMediumSession mediumSession, IPricePointVerification pricePointVerification, LoggingInterface.ILoggerProvider loggerProvider)
            : base(sessionType, instrumentDetails, connectionOptions, disconnectOptions, executionContext, mediumSession, pricePointVerification, loggerProvider)
        {
        }

        override public async Task TransitionAsync()
        {
            // If this throws, the exception propagates, and the disconnect and uninitialize below
            // never run.
            await ExecutionContext.CloseHiSessionAsync().ConfigureAwait(false);
            await CleanUpAndCloseConnectionAsync().ConfigureAwait(false);
        }
    }
}
