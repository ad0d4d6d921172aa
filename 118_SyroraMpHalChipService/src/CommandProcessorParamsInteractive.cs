/*
 * Carries what interactive command processing needs: session data, the interactive execution
 * context, a memory map container and a cancellation token, all given once to the constructor.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService
{
    internal class CommandProcessorParamsInteractive
    {
        internal SessionData SessionData { get; }
        /// <summary>
        /// A field rather than a get-only property like the others, so holders can replace the
        /// container after construction.
        /// </summary>
        internal IMemoryMapContainer MemoryMapContainer;
        internal IExecutionContextInteractive ExecutionContextInteractive { get; }
        internal CancellationToken CancellationToken { get; }
        /// <summary>
        /// Arguments are stored without null checks, and the constructor's parameter order differs
        /// from the member order.
        /// </summary>
        public CommandProcessorParamsInteractive(SessionData sessionData, IExecutionContextInteractive executionContextInteractive, IMemoryMapContainer memoryMapContainer, CancellationToken cancellationToken)
        {
            MemoryMapContainer = memoryMapContainer;
            SessionData = sessionData;
            ExecutionContextInteractive = executionContextInteractive;
            CancellationToken = cancellationToken;
        }
    }
}
