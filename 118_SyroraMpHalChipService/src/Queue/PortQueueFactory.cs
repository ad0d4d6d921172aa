/*
 * Creates a new PortQueue for each requested port, handing every queue the same node factory,
 * delay provider and logger provider given to this factory.
 */
namespace Syrora.MpHal.ChipService.Queue
{
    using Syrora.MpHal.LoggingInterface;

    internal class PortQueueFactory : IPortQueueFactory
    {
        private readonly IWorkItemNodeFactory workItemNodeFactory;
        private readonly IBackgroundDelayProvider backgroundDelayProvider;
        private readonly ILoggerProvider loggingProvider;

        public PortQueueFactory(
            IWorkItemNodeFactory workItemNodeFactory,
            IBackgroundDelayProvider backgroundDelayProvider,
            ILoggerProvider loggerProvider)
        {
            this.workItemNodeFactory = workItemNodeFactory;
            this.backgroundDelayProvider = backgroundDelayProvider;
            this.loggingProvider = loggerProvider;
        }

        /// <summary>
        /// Virtual so a subclass can return another IPortQueue; each call builds a fresh queue,
        /// with no caching by port.
        /// </summary>
        public virtual IPortQueue CreatePortQueue(
            string port,
            ICommunicationQueueEventTrigger communicationQueue)
        {
            return new PortQueue(
                communicationQueue,
                this.loggingProvider,
                this.workItemNodeFactory,
                port,
                this.backgroundDelayProvider);
        }
    }
}
