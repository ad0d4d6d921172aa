/*
 * Passes the command's bonding option to UpdateBondingAsync on the uninitialized execution
 * context. Once that completes, it returns a new command echoing the same option.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class UpdateBondingCommandChipCommandProcessor : ControlChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(UpdateBondingChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams, ChipCommand chipCommand)
        {
            // The cast throws InvalidCastException for any other command type.
            var command = (UpdateBondingChipCommand)chipCommand;

            await commandParams.ExecutionContextUninitialized.UpdateBondingAsync(command.BondingOption).ConfigureAwait(false);

            return new UpdateBondingChipCommand()
            {
                BondingOption = command.BondingOption
            };
        }
    }
}
