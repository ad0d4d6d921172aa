/*
 * Builds a communication queue for a session, giving it its own port-queue factory wired with the
 * shared logger provider and an optional background delay provider.
 */
using System;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService.Queue
{
    /// <inheritdoc />
    internal class CommunicationQueueFactory(ILoggerProvider? loggerProvider, IBackgroundDelayProvider? backgroundDelayProvider = null) : ICommunicationQueueFactory
    {
        /// <inheritdoc />
        public ICommunicationQueue Create(string sessionId)
        {
            // A blank session id is rejected here as well as in the queue constructor.
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            // A new port-queue factory per session means sessions never share factory state.
            var portQueueFactory = new PortQueueFactory(new WorkItemNodeFactory(), backgroundDelayProvider, loggerProvider);
            return new CommunicationQueue(sessionId, loggerProvider, portQueueFactory);
        }
    }
}
