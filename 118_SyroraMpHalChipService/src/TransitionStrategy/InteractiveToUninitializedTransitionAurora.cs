/*
 * Returns a non-Wfu instrument from the interactive state to uninitialized using only the shared
 * teardown from the base class.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class InteractiveToUninitializedTransitionAurora : TransitionStrategyBase
{
    public InteractiveToUninitializedTransitionAurora(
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
        // Unlike the Sopi variant, no session is closed first. The context is uninitialized even
        // if disconnecting throws.
        await CleanUpAndCloseConnectionAsync().ConfigureAwait(false);
    }
}
