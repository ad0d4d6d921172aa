/*
 * Handles an event chip command in an interactive session: only while the chip channel reports a
 * connection does it pass the command's subscribe flag and events to the execution context.
 */
using Syrora.MpHal.ChipService.ChipCommands;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class EventCommandProcessor : InteractiveChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(EventChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
        {
            var command = (EventChipCommand)chipCommand;
            var isConnected = await commandParams.ExecutionContextInteractive.ChipChannel.IsConnectedAsync().ConfigureAwait(false);
            // When disconnected, no events change, yet the command is still returned.
            if (isConnected)
                await commandParams.ExecutionContextInteractive.SetEventsAsync(command.Subscribe, command.Events, commandParams.CancellationToken).ConfigureAwait(false);
            return command;
        }
    }
}
