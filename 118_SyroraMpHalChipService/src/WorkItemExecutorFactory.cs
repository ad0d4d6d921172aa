/*
 * Each Create call returns a new WorkItemExecutor built from the given session, queue, controller
 * container and logger provider. Each session therefore gets its own executor.
 */
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService
{

    internal class WorkItemExecutorFactory : IWorkItemExecutorFactory
    {
        public IWorkItemExecuter Create(
             IMediumSession mediumSession,
             ICommunicationQueue communicationQueue,
             IAuroraChipControllerContainer auroraChipControllerContainer,
             ILoggerProvider loggerProvider)
        {
            return new WorkItemExecutor(mediumSession, communicationQueue, auroraChipControllerContainer, loggerProvider);
        }
    }
}
