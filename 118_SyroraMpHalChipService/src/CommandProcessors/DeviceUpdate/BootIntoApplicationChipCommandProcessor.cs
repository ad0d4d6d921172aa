/*
 * Makes the device run the requested application. It first asks the device to confirm that
 * application, and if the confirm finishes normally the command returns at once. If the confirm
 * fails with a Ninjago DeviceReset error, it sends boot_hi and waits 15 seconds. It then
 * reconnects and reopens the update session with the command's serial number and token, and sends
 * the confirm a second time.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceUpdate
{
    class BootIntoApplicationChipCommandProcessor : DeviceUpdateChipCommandProcessorBase
    {
        public override Type ChipCommandType { get; } = typeof(BootIntoApplicationChipCommand);

        public BootIntoApplicationChipCommandProcessor(ILoggerProvider loggerProvider) : base(loggerProvider)
        {
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            var command = (BootIntoApplicationChipCommand) chipCommand;

            var updateToken = command.UpdateToken.ToByteArray();
            bool needReboot = false;
            var bootApplication = command.BootApplicationId;

            using (commandParams.MediumSession
                       .ApplyCommunicationErrorFilter(
                           commandParams.ExecutionContext.Port,
                           CommunicationErrorFilters.GattDisconnectsExpected))
            {
                // First we make sure application is confirmed and will be booted after next reboot
                // Then we force an reboot to take effect the boot application
                try
                {
                    await ExecuteConfirmApplicationAsync(
                            commandParams,
                            updateToken,
                            bootApplication)
                        .ConfigureAwait(false);
                }
                catch (NinjagoException ex) when (ex.CommunicationErrorId == Syrora.MpHal.Ninjago.ErrorId.DeviceReset)
                {
                    // Only a DeviceReset communication error marks a reboot as needed; any other
                    // failure of the confirm propagates out of the method.
                    needReboot = true;
                }

                if (!needReboot)
                {
                    // Leaving the using block by this return also disposes the error filter.
                    return new BootIntoApplicationChipCommand();
                }

                await ExecuteBootHiAsync(
                        commandParams,
                        updateToken,
                        bootApplication)
                    .ConfigureAwait(false);

                await Task.Delay(MillisecondsDelayAfterCommand).ConfigureAwait(false);

                // Reconnecting and reopening the update session go through the shared helper,
                // which runs the whole sequence once more after a medium or chip service error.
                await ExecuteAfterRebootAsync(
                        commandParams,
                        action: () => commandParams.ExecutionContext.OpenUpdateSession(
                            command.SerialNumber,
                            command.UpdateToken))
                    .ConfigureAwait(false);
            }

            // This second confirm runs after the filter is disposed, so expected GATT disconnects
            // are no longer filtered for it.
            await ExecuteConfirmApplicationAsync(
                    commandParams,
                    updateToken,
                    bootApplication)
                .ConfigureAwait(false);

            return new BootIntoApplicationChipCommand();
        }
    }
}
