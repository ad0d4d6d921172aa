/*
 * Bundles the session data and the uninitialized execution context for control command processing
 * into one read-only parameter object.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.StateMachine;

namespace Syrora.MpHal.ChipService
{
    internal class CommandProcessorParamsControl
    {
        internal SessionData SessionData { get; }
        internal IExecutionContextUninitialized ExecutionContextUninitialized { get; }

        /// <summary>
        /// Both values are stored without checks, so either may be null.
        /// </summary>
        internal CommandProcessorParamsControl(SessionData sessionData, IExecutionContextUninitialized executionContextUninitialized)
        {
            SessionData = sessionData;
            ExecutionContextUninitialized = executionContextUninitialized;
        }
    }
}
