/*
 * Reads the value of one GATT characteristic through the medium service and returns it in a new
 * command. The session id, port, service and characteristic ids come from the incoming command.
 * The read bytes are stored in that command's Data and then copied, with the other fields, into
 * the returned command. Timing is measured under the HardwareAbstractionDetection category when a
 * logger is given.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService.CommandProcessors.LegacyRemoteControl
{
    class ReadFromCharacteristicChipCommandProcessor : InteractiveChipCommandProcessor
    {
        readonly IMediumService mediumService;
        readonly ILogger logger;

        public override Type ChipCommandType { get; } = typeof(ReadFromCharacteristicChipCommand);

        /// <summary>
        /// The logger is optional; when it is null, no performance sensor is created.
        /// </summary>
        public ReadFromCharacteristicChipCommandProcessor(IMediumService mediumService, ILogger<ReadFromCharacteristicChipCommandProcessor> logger = null)
        {
            this.mediumService = mediumService;
            this.logger = logger;
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
        {
            var command = (ReadFromCharacteristicChipCommand) chipCommand;

            using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection", nameof(ReadFromCharacteristicChipCommandProcessor) + '.' + nameof(ProcessCommandAsync) + " "))
            {
                command.Data = await mediumService.Gatt.ReadGattCharacteristicAsync(
                    command.SessionId,
                    command.Port,
                    command.ServiceUid,
                    command.CharacteristicsUid).ConfigureAwait(false);
            }

            return CreateChipCommand(command);
        }

        /// <summary>
        /// Builds a fresh command carrying the same addressing fields and the read data; Data is
        /// assigned by reference, not copied.
        /// </summary>
        static ChipCommand CreateChipCommand(ReadFromCharacteristicChipCommand oldChipCommand)
        {
            var write = new ReadFromCharacteristicChipCommand();
            write.SessionId = oldChipCommand.SessionId;
            write.Port = oldChipCommand.Port;
            write.ServiceUid = oldChipCommand.ServiceUid;
            write.CharacteristicsUid = oldChipCommand.CharacteristicsUid;
            write.Data = oldChipCommand.Data;
            return write;
        }
    }
}
