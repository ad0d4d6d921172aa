/*
 * Writes image data into data flash as one raw memory write. With filtering on, the data is read
 * in 16-byte blocks and any block made only of the filter byte is dropped. Runs of kept blocks are
 * merged into segments keyed by their start offset in the data, and each segment becomes a block
 * at that address. With filtering off, the whole data is one segment at address 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Protocol;
using ChipCommand = Syrora.MpHal.ChipService.ChipCommand;
using WriteImageDataFlashChipCommand = Syrora.MpHal.ChipService.ChipCommands.WriteImageDataFlashChipCommand;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class WriteImageDataFlash : OperationChipCommandProcessor
    {
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            WriteImageDataFlashChipCommand writeImageDataChipCommand = (WriteImageDataFlashChipCommand)chipCommand;

            // Segmenting
            var segments = new Dictionary<int, List<byte>>();
            if (writeImageDataChipCommand.FilterErasedBlocks)
            {
                // Example with filter byte 0xFF and 48 bytes: block 0 to 15 has data and opens
                // segment 0; block 16 to 31 is all 0xFF and moves the start to 16; block 32 to 47
                // has data and opens segment 32. If block 16 to 31 had data instead, it would
                // extend segment 0 to 32 bytes.
                var blockSize = 16;
                var reader = new ByteBuffer(writeImageDataChipCommand.Data);
                var currentBlockId = 0;
                var currentAddress = 0;
                while (reader.Remaining > 0)
                {
                    var block = reader.GetBytes(blockSize);
                    if (block.Any(x => x != writeImageDataChipCommand.FilterByteValue))
                    {
                        var add = true;
                        // The key only exists while the previous block was kept, so a kept block
                        // joins the current run; after a dropped block the key is the new address
                        // and a new segment starts.
                        if (segments.ContainsKey(currentBlockId))
                        {
                            segments[currentBlockId].AddRange(block);
                            add = false;
                        }
                        if (add)
                        {
                            currentBlockId = currentAddress;
                            segments.Add(currentBlockId, new List<byte>(block));
                        }
                    }
                    else
                    {
                        // Marks where the next kept block would start, so runs are never joined
                        // across a dropped block.
                        currentBlockId = currentAddress;
                    }
                    // Advances by the length actually read rather than by 16, so a short final
                    // block still leaves the next address correct.
                    currentAddress = currentAddress + block.Length;
                }
            }
            else
            {
                segments[0] = new List<byte>(writeImageDataChipCommand.Data);
            }

            // Write
            var collection = new PhysicalMemoryCollection();
            foreach (var segment in segments)
            {
                // Offset stays 0 and the segment's start is passed as the block address, so each
                // segment lands at its own offset within data flash.
                var placementOnChip = new Locator { Kind = LocatorType.DataFlash, Offset = 0 };
                var memoryBlock = new PhysicalMemoryBlock(placementOnChip, segment.Key, segment.Value.Count, 1);

                memoryBlock.InitializeDataBuffer(segment.Value.ToArray());
                collection.AddBlock(memoryBlock);
            }

            // All segments go out in a single write call; an empty collection results when every
            // block was filtered out.
            await commandParams.ExecutionContext.WriteRawAsync(collection).ConfigureAwait(false);

            return chipCommand;
        }

        public override Type ChipCommandType { get; } = typeof(WriteImageDataFlashChipCommand);
    }
}
