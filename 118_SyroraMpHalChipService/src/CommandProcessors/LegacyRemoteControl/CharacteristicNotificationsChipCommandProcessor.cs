/*
 * Enables or disables GATT notifications for a requested set of characteristics under one service
 * and reports which ones were subscribed. It first asks the medium for the services offered on the
 * command's session and port. Only when the requested service is among them does it fetch that
 * service's characteristics and act on each requested characteristic that was discovered. The
 * result is a fresh command carrying the input fields plus the UIDs enabled in this call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using ChipCommand = Syrora.MpHal.ChipService.ChipCommand;

namespace Syrora.MpHal.ChipService.CommandProcessors.LegacyRemoteControl
{
    internal class CharacteristicNotificationsChipCommandProcessor : InteractiveChipCommandProcessor
    {
        private readonly IMediumService mediumService;
        private readonly ILogger logger;

        /// <summary>
        /// The logger is optional; when it is null the performance sensor below is skipped through
        /// the null-conditional call, and a using over null does nothing.
        /// </summary>
        public CharacteristicNotificationsChipCommandProcessor(IMediumService mediumService, ILogger<CharacteristicNotificationsChipCommandProcessor>? logger = null)
        {
            this.mediumService = mediumService;
            this.logger = logger;
        }

        public override Type ChipCommandType { get; } = typeof(ChipCommands.LegacyRemoteControl.CharacteristicNotificationsChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
        {
            var command = (ChipCommands.LegacyRemoteControl.CharacteristicNotificationsChipCommand)chipCommand;

            // Holds only characteristics enabled in this call, so it stays empty for a disable
            // request or when the service is not offered.
            var subscribedCharacteristics = new List<string>();

            var supportedServices = await mediumService.Gatt.GetGattServicesAsync(command.SessionId, command.Port).ConfigureAwait(false);
            // An unknown service is not an error: no characteristic lookup or notification call
            // happens and the reply lists no subscriptions.
            if (supportedServices.Contains(command.ServiceUid))
            {
                var discoveredCharacteristics = await mediumService.Gatt.GetGattCharacteristicsForServiceAsync(command.SessionId, command.Port, command.ServiceUid).ConfigureAwait(false);
                // The sensor times only the enable or disable loop, not the service and
                // characteristic discovery calls above it.
                using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection","CharacteristicNotificationsChipCommand.ProcessCommandAsync "))
                {
                    foreach (var characteristic in command.CharacteristicsUids)
                    {
                        // Requested UIDs that were not discovered are skipped silently; a UID
                        // listed twice is handled twice and, when enabling, added twice to the
                        // result.
                        if (discoveredCharacteristics.Contains(characteristic))
                        {
                            if (command.Enable)
                            {
                                // Calls are awaited one at a time in request order; if one throws,
                                // the loop stops, later characteristics are untouched and no reply
                                // is built.
                                await mediumService.Gatt.EnableNotificationAsync(command.SessionId, command.Port, command.ServiceUid, characteristic).ConfigureAwait(false);
                                subscribedCharacteristics.Add(characteristic);
                            }
                            else
                            {
                                await mediumService.Gatt.DisableNotificationAsync(command.SessionId, command.Port, command.ServiceUid, characteristic).ConfigureAwait(false);
                            }
                        }
                    }
                } 
            }

            return CreateChipCommand(command, subscribedCharacteristics.ToArray());
        }

        /// <summary>
        /// Builds a new command rather than changing the incoming one; the requested UIDs are
        /// passed on as they were received, next to the subscribed ones.
        /// </summary>
        private static ChipCommand CreateChipCommand(ChipCommands.LegacyRemoteControl.CharacteristicNotificationsChipCommand oldChipCommand, string[] subscribedCharacteristics)
        {
            return new ChipCommands.LegacyRemoteControl.CharacteristicNotificationsChipCommand
                   {
                       SessionId = oldChipCommand.SessionId,
                       Port = oldChipCommand.Port,
                       ServiceUid = oldChipCommand.ServiceUid,
                       CharacteristicsUids = oldChipCommand.CharacteristicsUids,
                       Enable = oldChipCommand.Enable,
                       SubscribedCharacteristicsUids = subscribedCharacteristics
                   };
        }
    }
}
