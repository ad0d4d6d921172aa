/*
 * Writes a command's data as one raw block at a memory-map location given by the command's route
 * and offset. The block width is 4 when the data length divides by 4 and 1 otherwise: 8 bytes are
 * written as two 4-byte words, while 6 bytes are written byte by byte. The command itself is
 * returned as the reply.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using ChipCommand = Syrora.MpHal.ChipService.ChipCommand;
using WriteNocChipCommand = Syrora.MpHal.ChipService.ChipCommands.WriteNocChipCommand;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class WriteNoc16BitRam : OperationChipCommandProcessor
    {
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            WriteNocChipCommand writeNocChipCommand = (WriteNocChipCommand)chipCommand;
            var collection = new PhysicalMemoryCollection();
            var memoryOffset = new Locator {Kind = LocatorType.MemoryMapAddress, Route = new Route(writeNocChipCommand.Route), Offset = writeNocChipCommand.Offset};
            var lenLongMultiple = (writeNocChipCommand.Data.Length % 4 == 0 ? 4 : 1);
            var memoryBlock = new PhysicalMemoryBlock(memoryOffset, 0, writeNocChipCommand.Data.Length, lenLongMultiple);

            memoryBlock.InitializeDataBuffer(writeNocChipCommand.Data);
            collection.AddBlock(memoryBlock);

            await commandParams.ExecutionContext.WriteRawAsync(collection).ConfigureAwait(false);

            return chipCommand;
        }

        public override Type ChipCommandType { get; } = typeof(WriteNocChipCommand);
    }
}
