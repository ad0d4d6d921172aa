/*
 * Creates a HiConnectionEventCallbackHandler for each wrapper, sharing the one logger provider
 * given at construction. A null provider gives handlers that do not log, and a null wrapper makes
 * Create throw ArgumentNullException.
 */
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager
{
    internal class HiConnectionEventCallbackHandlerFactory : IHiConnectionEventCallbackHandlerFactory
    {
        private readonly ILoggerProvider loggerProvider;

        public HiConnectionEventCallbackHandlerFactory(ILoggerProvider loggerProvider)
        {
            this.loggerProvider = loggerProvider;
        }

        /// <inheritdoc />
        public IHiConnectionEventCallbackHandler Create(IExternalCallbackWrapper externalCallbackWrapper)
        {
            return new HiConnectionEventCallbackHandler(externalCallbackWrapper, loggerProvider);
        }
    }
}
