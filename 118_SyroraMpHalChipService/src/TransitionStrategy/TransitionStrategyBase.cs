/*
 * Holds the collaborators every transition strategy uses and provides the common teardown for
 * leaving a connected state. Subclasses implement TransitionAsync. CleanUpAndCloseConnectionAsync
 * disconnects the medium under the GattDisconnectsExpected filter and uninitializes the execution
 * context whatever the outcome of the disconnect.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago;

namespace Syrora.MpHal.ChipService.TransitionStrategy
{
    internal abstract class TransitionStrategyBase : ITransitionStrategy
    {
        protected readonly ILogger Logger;
        protected readonly IPricePointVerification PricePointVerification;
        protected readonly IMediumSession MediumSession;
        protected readonly IExecutionContextGeneral ExecutionContext;
        protected readonly InstrumentDetails InstrumentDetails;
        protected readonly SessionType SessionType;
        protected readonly DisconnectOptions DisconnectOptions;

        protected TransitionStrategyBase(
            SessionType sessionType,
            InstrumentDetails instrumentDetails,
            DisconnectOptions disconnectOptions,
            IExecutionContextGeneral executionContext,
            IMediumSession mediumSession,
            IPricePointVerification pricePointVerification,
            LoggingInterface.ILoggerProvider loggerProvider)
        {
            // Stays null when no logger provider is given, which is why subclasses log through
            // Logger?. The logger is keyed by the full type name of the concrete subclass.
            Logger = loggerProvider?.GetLogger(GetType().ToString());
            PricePointVerification = pricePointVerification;
            MediumSession = mediumSession;
            ExecutionContext = executionContext;
            InstrumentDetails = instrumentDetails;
            SessionType = sessionType;
            DisconnectOptions = disconnectOptions;
        }

        public abstract Task TransitionAsync();

        protected async Task CleanUpAndCloseConnectionAsync()
        {
            using (MediumSession.ApplyCommunicationErrorFilter(ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
            {
                try
                {
                    await ExecutionContext.ChipChannel.DisconnectMediumConnectionAsync().ConfigureAwait(false);
                }
                finally
                {
                    // Placed in finally so the context is uninitialized even when disconnecting
                    // throws. The disconnect exception still propagates afterwards, and the filter
                    // is disposed last.
                    ExecutionContext.Uninitialize();
                }
            }
        }
    }
}
