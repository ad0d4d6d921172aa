/*
 * Confirms a finished device update after the device has rebooted, then switches to high-speed
 * programming when the device offers it. The confirm_dfu request carries the update token bytes,
 * this session's private client token and the application id as text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceUpdate
{
    class ConfirmDeviceUpdateCommandProcessor : DeviceUpdateChipCommandProcessorBase
    {
        public override Type ChipCommandType { get; } = typeof(ConfirmDeviceUpdateChipCommand);

        public ConfirmDeviceUpdateCommandProcessor(ILoggerProvider loggerProvider) : base(loggerProvider)
        {
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            var command = (ConfirmDeviceUpdateChipCommand) chipCommand;

            // The input is built once, so if the reconnect helper retries, the same dictionary and
            // token bytes are sent again.
            var commandInfo = new HiCommandInfo
            {
                CommandName = "dfu_server.confirm_dfu",
                Input = new Dictionary<string, object>
                {
                    ["update_token"] = command.UpdateToken.ToByteArray(),
                    ["private_client_token"] = commandParams.ExecutionContext.SessionPrivateToken,
                    ["application_type"] = command.UpdateApplicationId.ToString()
                }
            };

            // The confirm runs only after the reconnect and reinitialization inside the helper
            // have completed.
            await ExecuteAfterRebootAsync(commandParams,
                action: () => commandParams.ExecutionContext.ExecuteHiCommandAsync(
                    commandInfo.CommandName,
                    commandInfo.Input)
            ).ConfigureAwait(false);

            // High-speed mode is entered only when service discovery reports the DFU service with
            // a version above 1.0; otherwise the method just returns.
            if (await CheckDfuServerHighSpeedSupportAsync(commandParams).ConfigureAwait(false))
            {
                await EnterHighSpeedModeAsync(
                    command.SerialNumber,
                    command.UpdateToken,
                    commandParams.ExecutionContext,
                    commandParams.MediumSession).ConfigureAwait(false);
            }

            return new ConfirmDeviceUpdateChipCommand();
        }
    }
}
