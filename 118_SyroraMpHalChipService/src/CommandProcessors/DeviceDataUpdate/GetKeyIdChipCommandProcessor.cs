/*
 * Reads the device's key id with one parameterless HI command. The value comes from the "key_id"
 * output of the first result and is returned in a new command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceDataUpdate
{
    internal class GetKeyIdChipCommandProcessor : InteractiveChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(GetKeyIdChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
        {
            var hiExecutionCommands = new List<HIChipCommand>
            {
                new HIChipCommand
                {
                    CommandName = "ddu.get_key_id",
                },
            };
            var commandsResult = await commandParams.ExecutionContextInteractive
                .ExecuteHiCommandsAsync(hiExecutionCommands).ConfigureAwait(false);
            var hiCommand = commandsResult.First();


            return new GetKeyIdChipCommand
            {
                KeyId = (int)hiCommand.Output["key_id"],
            };
        }
    }
}
