/*
 * Asks the device for its data update status with one parameterless HI command. From the first
 * result it reads the status and the update token. The status is turned into the
 * DeviceDataUpdateStatus enum, and the token is rebuilt as a Guid, the reverse of the ToByteArray
 * used when sending tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceDataUpdate
{
    internal class GetDeviceDataUpdateStatusCommandProcessor : InteractiveChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(GetDeviceDataUpdateStatusChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
        {
            var hiExecutionCommands = new List<HIChipCommand>
            {
                new HIChipCommand
                {
                    CommandName = "ddu.get_ddu_status",
                },
            };
            var commandsResult = await commandParams.ExecutionContextInteractive
                .ExecuteHiCommandsAsync(hiExecutionCommands).ConfigureAwait(false);
            var command = commandsResult.First();
            // Unboxing to the enum works only if the boxed value is that enum or its underlying
            // integral type.
            var deviceDataUpdateStatus = (DeviceDataUpdateStatus)command.Output["update_status"];
            // The Guid constructor requires exactly 16 bytes and throws ArgumentException for any
            // other length.
            var updateToken = new Guid((byte[])command.Output["update_token"]);
            return new GetDeviceDataUpdateStatusChipCommand
            {
                DeviceDataUpdateStatus = deviceDataUpdateStatus,
                UpdateToken = updateToken
            };
        }
    }
}
