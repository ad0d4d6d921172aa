/*
 * Writes raw bytes to flash at the command's offset with byte width. Null or empty data is
 * rejected before anything is built. A port with no detected instrument is rejected before any
 * chip access. The instrument is then checked against its recorded HIID data before the write, and
 * the command itself is returned.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using ChipCommand = Syrora.MpHal.ChipService.ChipCommand;
using WriteRawBinaryChipCommand = Syrora.MpHal.ChipService.ChipCommands.WriteRawBinaryChipCommand;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class WriteRawBinaryChipCommandProcessor : OperationChipCommandProcessor
    {
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            var command = (WriteRawBinaryChipCommand)chipCommand;

            if (command.RawData == null || command.RawData.Length == 0)
            {
                throw new ChipServiceException("No raw data to write");
            }

            var physicalMemory = new PhysicalMemoryCollection();

            var memoryAddress = new Locator { Kind = LocatorType.Flash };
            var memoryBlock = new PhysicalMemoryBlock(memoryAddress, command.Offset, command.RawData.Length, width: 1);

            memoryBlock.InitializeDataBuffer(command.RawData);
            physicalMemory.AddBlock(memoryBlock);

            // The port must be in the session's detected instruments; without an entry there is no
            // HIID data to check against, so the write is refused.
            if (!commandParams.MediumSession.SessionData.DetectedInstruments.TryGetValue(commandParams.ExecutionContext.Port, out var instrumentDetails))
            {
                throw new ChipServiceException("No instrument detected");
            }

            // Verification runs before the write, so a failing check stops the method before any
            // byte reaches flash.
            await commandParams.ExecutionContext.VerifyInstrumentAsync(instrumentDetails.HiidData!).ConfigureAwait(false);
            await commandParams.ExecutionContext.WriteRawAsync(physicalMemory).ConfigureAwait(false);

            return command;
        }

        public override Type ChipCommandType { get; } = typeof(WriteRawBinaryChipCommand);
    }
}
