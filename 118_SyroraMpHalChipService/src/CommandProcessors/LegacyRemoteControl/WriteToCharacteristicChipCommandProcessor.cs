/*
 * Writes bytes to one GATT characteristic through the medium service, choosing the write kind from
 * the command's WriteType, and returns a new command with the same fields. Only writes with
 * response are checked: a failed status is logged at debug level and turned into a
 * ChipServiceException with ErrorId.DataInvalid. Any other WriteType value takes the
 * without-response path.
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
    class WriteToCharacteristicChipCommandProcessor : InteractiveChipCommandProcessor
    {
        readonly IMediumService mediumService;
        readonly ILogger logger;

        public override Type ChipCommandType { get; } = typeof(WriteToCharacteristicChipCommand);

        public WriteToCharacteristicChipCommandProcessor(IMediumService mediumService, ILogger<WriteToCharacteristicChipCommandProcessor> logger = null)
        {
            this.mediumService = mediumService;
            this.logger = logger;
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
        {
            var command = (WriteToCharacteristicChipCommand)chipCommand;

            using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection", nameof(WriteToCharacteristicChipCommandProcessor) + '.' + nameof(ProcessCommandAsync) + " "))
            {
                if (command.WriteType == WriteToCharacteristicType.WriteCommandWithResponse)
                {
                    var response = await mediumService.Gatt.WriteGattCharacteristicAsync(
                        command.SessionId,
                        command.Port,
                        command.ServiceUid,
                        command.CharacteristicsUid,
                        command.Data).ConfigureAwait(false);

                    if (!response.IsSuccess)
                    {
                        logger?.Debug(() => $"It wasn't possible to write value to characteristic: {command.CharacteristicsUid}. The status code is: {response.StatusCode}");
                        // The status code goes only to the debug log; the thrown exception carries
                        // the fixed message and a false flag.
                        throw new ChipServiceException(ErrorId.DataInvalid, false, "It wasn't possible to write value to characteristic");
                    }
                }
                else
                {
                    // This call returns no status, so nothing is checked after it; only its
                    // exceptions reach the caller.
                    await mediumService.Gatt.WriteGattCharacteristicWithoutResponseAsync(
                        command.SessionId,
                        command.Port,
                        command.ServiceUid,
                        command.CharacteristicsUid,
                        command.Data).ConfigureAwait(false);
                }
            }

            return CreateChipCommand(command);
        }

        static ChipCommand CreateChipCommand(WriteToCharacteristicChipCommand oldChipCommand)
        {
            // WriteType goes through the constructor and the other fields are assigned, so the
            // returned command matches the input; Data is the same array reference.
            var write = new WriteToCharacteristicChipCommand(oldChipCommand.WriteType);
            write.SessionId = oldChipCommand.SessionId;
            write.Port = oldChipCommand.Port;
            write.ServiceUid = oldChipCommand.ServiceUid;
            write.CharacteristicsUid = oldChipCommand.CharacteristicsUid;
            write.Data = oldChipCommand.Data;
            return write;
        }
    }
}
