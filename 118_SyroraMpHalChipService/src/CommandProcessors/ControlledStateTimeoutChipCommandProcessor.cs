/*
 * Handles a ControlledStateTimeoutChipCommand by asking the execution context to apply the
 * controlled-state timeout.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class ControlledStateTimeoutChipCommandProcessor : OperationChipCommandProcessor
    {
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            await commandParams.ExecutionContext.SetControlledStateTimeoutAsync().ConfigureAwait(false);
            // Returns null rather than a result command once the call completes.
            return null;
        }

        public override Type ChipCommandType { get; } = typeof(ControlledStateTimeoutChipCommand);
    }
}
