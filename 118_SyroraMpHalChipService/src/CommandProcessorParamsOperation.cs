/*
 * Groups the dependencies of an exclusive command operation into one read-only parameter object,
 * built once in the constructor. These are the execution context, medium session, communication
 * queue, memory map container, command processing, cancellation token and a logger.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.Ninjago;

namespace Syrora.MpHal.ChipService
{
    internal class CommandProcessorParamsOperation
    {
        internal IExecutionContextExclusive ExecutionContext { get; }
        internal ICommandProcessing CommandProcessing { get; }
        internal IMediumSession MediumSession { get; }
        internal ICommunicationQueue CommunicationQueue { get; }
        internal IMemoryMapContainer MemoryMapContainer { get; }
        internal CancellationToken CancellationToken { get; }
        /// <summary>
        /// Null when no logger provider was given, so every use needs a null check.
        /// </summary>
        internal ILogger Logger { get; }

        /// <summary>
        /// No argument is checked; only loggerProvider is read through a null-conditional, and
        /// queue and container map to CommunicationQueue and MemoryMapContainer.
        /// </summary>
        public CommandProcessorParamsOperation(IExecutionContextExclusive executionContext, IMediumSession mediumSession, ICommunicationQueue queue, IMemoryMapContainer container, ICommandProcessing commandProcessing, CancellationToken cancellationToken, ILoggerProvider loggerProvider)
        {
            ExecutionContext = executionContext;
            CommandProcessing = commandProcessing;
            MediumSession = mediumSession;
            CommunicationQueue = queue;
            MemoryMapContainer = container;
            CancellationToken = cancellationToken;
            // The logger is requested with this class as the type argument.
            Logger = loggerProvider?.GetLogger<CommandProcessorParamsOperation>();
        }
    }
}
