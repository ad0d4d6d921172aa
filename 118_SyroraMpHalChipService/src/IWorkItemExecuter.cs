/*
 * Declares an executor that a factory creates per medium session around a shared communication
 * queue, a chip controller container and a logger provider. After creation, ports are added one at
 * a time with AddCommunicationQueue, and CloseAsync is awaited to close the executor.
 */
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.CommandProcessors;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.ChipService
{
    internal interface IWorkItemExecuter
    {
        void AddCommunicationQueue(string port);
        Task CloseAsync();
    }

    internal interface IWorkItemExecutorFactory
    {
        IWorkItemExecuter Create(IMediumSession mediumSession, ICommunicationQueue communicationQueue, IAuroraChipControllerContainer auroraChipControllerContainer, ILoggerProvider loggerProvider);
    }
}
