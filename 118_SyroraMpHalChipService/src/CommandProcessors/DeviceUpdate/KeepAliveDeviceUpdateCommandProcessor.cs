/*
 * Handles a keep-alive during a device update. It passes the update token, as Guid bytes, and the
 * running application id to the base class's confirm-application step. It then returns an empty
 * command.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceUpdate
{
    internal class KeepAliveDeviceUpdateCommandProcessor : DeviceUpdateChipCommandProcessorBase
    {
        public override Type ChipCommandType { get; } = typeof(KeepAliveDeviceUpdateChipCommand);

        public KeepAliveDeviceUpdateCommandProcessor(ILoggerProvider loggerProvider) : base(loggerProvider)
        {
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            var command = (KeepAliveDeviceUpdateChipCommand)chipCommand;
            await ExecuteConfirmApplicationAsync(commandParams, command.UpdateToken.ToByteArray(), command.RunningApplicationId).ConfigureAwait(false);
            return new KeepAliveDeviceUpdateChipCommand();
        }
    }
}
