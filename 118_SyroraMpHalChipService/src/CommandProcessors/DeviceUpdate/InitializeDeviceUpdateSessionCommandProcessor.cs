using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.Ninjago;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceUpdate
{
    /// <summary>
    /// Opens a firmware update session, rebooting into the boot application first when the device
    /// allows it.
    /// </summary>
    internal class InitializeDeviceUpdateSessionCommandProcessor : DeviceUpdateChipCommandProcessorBase
    {
        public override Type ChipCommandType { get; } = typeof(InitializeDeviceUpdateSessionChipCommand);

        public InitializeDeviceUpdateSessionCommandProcessor(ILoggerProvider loggerProvider) : base(loggerProvider)
        {
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            var command = (InitializeDeviceUpdateSessionChipCommand)chipCommand;
            var updateToken = command.UpdateToken.ToByteArray();
            var bootApplication = command.BootApplicationId;
            if (command.CanBootHi)
            {
                // Up to three attempts; a connection loss on establish triggers a reboot into the
                // boot application and another try.
                for (int i = 0; i < 3; i++)
                {
                    var noMoreRetries = false;
                    // Disconnects are expected while the device reboots, so the filter stays
                    // applied across establish, reboot and reopen, and is released at the end of
                    // each attempt.
                    using (var cmdDisposable = commandParams.MediumSession.ApplyCommunicationErrorFilter(commandParams.ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
                    {
                        try
                        {
                            await ExecuteEstablishDeviceUpdateSessionCommandAsync(commandParams, updateToken, command, bootApplication).ConfigureAwait(false);
                        }
                        catch (NinjagoException ex) when (ex.CommunicationErrorId == Syrora.MpHal.Ninjago.ErrorId.ConnectionLost && i < 2)
                        {
                            // Only a lost connection leads to a reboot; any other exception leaves
                            // the method unhandled.
                            noMoreRetries = true;
                        }
                        // Breaking here also skips the high-speed check below, so high-speed mode
                        // is only entered after a reboot.
                        if (!noMoreRetries)
                        {
                            // Command executed with success, no more retries needed
                            break;
                        }
                        await ExecuteBootHiAsync(commandParams, updateToken, bootApplication).ConfigureAwait(false);

                        // This wait is counter-intuitive, and may seem unnecessary. However, if we were to, at this point, directly call
                        // the 'ExecuteAfterRebootAsync', we risk an invalid 'application register (HW register response errors)' error
                        // occurring, since we *might* hit the 'boot record sending' handshake-sequence too early. This places the needed delay
                        // after the 'boot record is sent', and before the 'establish DFU session' command is called again, which should prevent
                        // many such errors. A wait duration higher than this couldn't hurt, but would mean a longer time until a loop-break,
                        // if nothing else were to occur.
                        await Task.Delay(15000).ConfigureAwait(false);

                        // The reboot drops the session, so it is reopened with the same serial
                        // number and token before the next establish attempt.
                        await ExecuteAfterRebootAsync(commandParams, () => commandParams.ExecutionContext.OpenUpdateSession(command.SerialNumber, command.UpdateToken)).ConfigureAwait(false);
                    }
                    // Check if dfu server supports setting communication parameters for high speed mode
                    if (await CheckDfuServerHighSpeedSupportAsync(commandParams).ConfigureAwait(false))
                    {
                        await EnterHighSpeedModeAsync(command.SerialNumber, command.UpdateToken, commandParams.ExecutionContext, commandParams.MediumSession).ConfigureAwait(false);
                    }
                }
            }
            else
            {
                // Without reboot support a connection loss is not caught and reaches the caller.
                await ExecuteEstablishDeviceUpdateSessionCommandAsync(commandParams, updateToken, command, bootApplication).ConfigureAwait(false);
            }

            // Returned empty; only success is reported, not session details.
            return new InitializeDeviceUpdateSessionChipCommand();
        }

        private static Task ExecuteEstablishDeviceUpdateSessionCommandAsync(CommandProcessorParamsOperation context, byte[] updateToken, InitializeDeviceUpdateSessionChipCommand hiCommand, HiApplicationId bootApplication)
        {
            var input = new Dictionary<string, object>
            {
                {CommandParameterKeys.UpdateToken, updateToken},
                {CommandParameterKeys.UpdateAppType, hiCommand.UpdateApplicationId.ToString()},
                {CommandParameterKeys.BootAppType, bootApplication.ToString()},
            };

            // Enum ids are sent by their ToString names, so renaming an enum member changes what
            // the device receives.
            return context.ExecutionContext.ExecuteHiCommandAsync("dfu_server.establish_dfu_session", input);
        }
    }
}
