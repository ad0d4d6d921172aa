/*
 * Turns a physical memory block into Aurora write operations, with one path per block kind through
 * the base class overrides: RAM over NoC DMA, NVRAM files, raw NVRAM, raw flash, and two
 * fitting-support activation commands. RAM and NVRAM file writes first split the block into
 * per-cell or per-4-cell data blocks and compute a per-packet byte cap from BufferManager's
 * limits. They then either rewrite the whole block as read-modify-write packets, or group the
 * blocks into chunks and emit one operation per chunk. Raw writes step through the block in
 * cap-sized pieces. Operations are produced lazily by iterator methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora;

/// <summary>
/// Write-side scheduler that passes all its dependencies to the base class and keeps no state of
/// its own.
/// </summary>
internal class WriteOperationScheduler : OperationSchedulerBase
{
    public WriteOperationScheduler(PhysicalMemoryCollection memoryBlocks, IBufferManager bufferManager,
        IHICommandEventFactory commandEventFactory)
        : base(memoryBlocks, bufferManager, commandEventFactory)
    {
    }

    /// <summary>
    /// This method is not an iterator, so the width check and chunk planning run as soon as it is
    /// called; only the returned sequences are lazy.
    /// </summary>
    protected override IEnumerable<IOperationAurora> CollectRamNocOperations(PhysicalMemoryBlock physicalMemoryBlock)
    {
        // Only width 4 is checked: for example, Length 10 fails and 12 passes.
        if (physicalMemoryBlock.Width == 4 && physicalMemoryBlock.Length % physicalMemoryBlock.Width != 0)
        {
            throw new InvalidOperationException("RAM data blocks should be divisible by the defined width");
        }

        // Any width other than 4 falls back to 8-bit DMA transfers and to the 8-bit
        // read-modify-write mode below.
        var dmaDataWidth = physicalMemoryBlock.Width == 4 ? DmaDataWidth.Width32 : DmaDataWidth.Width8;

        var blocks = GetDataBlocks(physicalMemoryBlock);

        var routeLength = physicalMemoryBlock.Locator.Route.Length;

        // The huge remaining count makes the final clamp in CalculateMaxBytesToWrite a no-op, so
        // this is only the per-packet cap for 6 static command bytes plus one byte per route byte.
        var scratchpadSize = CalculateMaxBytesToWrite(0xFFFFFFF, BufferManager.MaxOutgoingDataSize,
            6, routeLength, BufferManager);

        // Per-operation framing estimate passed to the read-modify-write and chunking decisions
        // below.
        var writeOperationOverhead = GetOverhead(routeLength, OperationOverheadAurora.ReadRam);
        var writeSize = blocks.GetWriteSizeOfRegularWrites();

        var dmaSpecialMode = physicalMemoryBlock.Width == 4 ? DmaSpecialMode.ReadModifyWrite32Bit : DmaSpecialMode.ReadModifyWrite8Bit;

        var blocksTotalSize = blocks.Sum(block => block.WriteSize);

        // First decision, made on the unchunked block list: when the helper returns true, chunking
        // is skipped and the whole block is rewritten end to end.
        if (blocks.WriteAllDataAsReadModifyWrite(writeOperationOverhead, blocksTotalSize, writeSize))
        {
            return CreateReadModifyWriteRamNocOperations(physicalMemoryBlock, scratchpadSize, dmaSpecialMode);
        }

        // Groups consecutive data blocks into packet-sized chunks; the result can still be
        // rejected below in favour of a whole-block read-modify-write.
        var chunks = GetOptimizedDataChunks(blocks, scratchpadSize, writeOperationOverhead);

        if (chunks.WriteAllDataAsReadModifyWrite(writeOperationOverhead, scratchpadSize))
        {
            return CreateReadModifyWriteRamNocOperations(physicalMemoryBlock, scratchpadSize, dmaSpecialMode);
        }

        // Otherwise one DMA operation is emitted per chunk, plain or read-modify-write depending
        // on the chunk's blocks.
        return CreateRamNocOperations(chunks, physicalMemoryBlock, dmaSpecialMode, dmaDataWidth);
    }

    /// <summary>
    /// Mirrors the RAM path, but with the file-system overhead kind and 9 static command bytes; its
    /// read-modify-write fallback recomputes packet sizes without the route bytes.
    /// </summary>
    protected override IEnumerable<IOperationAurora> CollectNvramFileOperations(PhysicalMemoryBlock physicalMemoryBlock)
    {
        var blocks =  GetDataBlocks(physicalMemoryBlock);
        var routeLength = physicalMemoryBlock.Locator.Route.Length;
        var maxWriteSize = CalculateMaxBytesToWrite(0xFFFFFFF, BufferManager.MaxOutgoingDataSize,
            9, routeLength, BufferManager);

        var writeOperationOverhead = GetOverhead(routeLength, OperationOverheadAurora.GetFileSystemInfo);
        var writeSize = blocks.GetWriteSizeOfRegularWrites();

        var blocksTotalSize = blocks.Sum(block => block.WriteSize);

        if (blocks.WriteAllDataAsReadModifyWrite(writeOperationOverhead, blocksTotalSize, writeSize))
        {
            return CreateReadModifyWriteNvramFileOperations(physicalMemoryBlock, maxWriteSize);
        }

        var chunks = GetOptimizedDataChunks(blocks, maxWriteSize, writeOperationOverhead);

        if (chunks.WriteAllDataAsReadModifyWrite(writeOperationOverhead, maxWriteSize))
        {
            return CreateReadModifyWriteNvramFileOperations(physicalMemoryBlock, maxWriteSize);
        }

        return CreateNvramFileOperations(chunks, physicalMemoryBlock);
    }

    /// <summary>
    /// Raw NVRAM pieces carry no route (dynamic overhead 0), and the last piece is clamped to what
    /// remains; for example, Length 1000 with a cap of 240 gives 240, 240, 240, 240, 40.
    /// </summary>
    protected override IEnumerable<IOperationAurora> CollectRawOperations(PhysicalMemoryBlock physicalMemoryBlock)
    {
        var offset = 0;
        while (offset < physicalMemoryBlock.Length)
        {
            var size = CalculateMaxBytesToWrite(physicalMemoryBlock.Length - offset,
                BufferManager.MaxOutgoingDataSize, 7, 0, BufferManager);

            var data = physicalMemoryBlock.GetWriteData(offset, size, physicalMemoryBlock.Width);

            Logger?.Info(() => $"RawNvramWrite offset:{physicalMemoryBlock.Address + offset} length:{size}");

            yield return AuroraOperationFactory.CreateRawNvramWrite(physicalMemoryBlock.Address + offset, data);

            offset += size;
        }
    }

    /// <summary>
    /// Flash data must stay on 16-byte boundaries, so the total length is checked up front and each
    /// piece is rounded down to a multiple of 16.
    /// </summary>
    protected override IEnumerable<IOperationAurora> CollectRawFlashOperations(PhysicalMemoryBlock physicalMemoryBlock)
    {
        const int byteAlignmentSize = 16;
        if ((physicalMemoryBlock.Length % byteAlignmentSize) != 0)
        {
            throw new InvalidOperationException($"Data must be {byteAlignmentSize} byte aligned!");
        }

        var offset = 0;
        while (offset < physicalMemoryBlock.Length)
        {
            var size = CalculateMaxBytesToWrite(physicalMemoryBlock.Length - offset,
                BufferManager.MaxOutgoingDataSize, 7, 0, BufferManager);

            // For example, a cap of 250 becomes 240; because the length and every offset are
            // multiples of 16, the final remainder is never shortened by this rounding.
            size = size / byteAlignmentSize * byteAlignmentSize;

            var data = physicalMemoryBlock.GetWriteData(offset, size, physicalMemoryBlock.Width);
            var finalOffset = physicalMemoryBlock.Address + offset;

            Logger?.Info(() => $"RawNvramFlashWrite offset:{finalOffset} length:{size}");

            yield return AuroraOperationFactory.CreateOperationNvRamRawWriteNoErase(data, finalOffset);

            offset += size;
        }
    }

    /// <summary>
    /// Rewrites the whole RAM block as read-modify-write DMA packets. packetSize is the caller's
    /// cap, while size is recomputed at each step from the remaining length.
    /// </summary>
    protected IEnumerable<IOperationAurora> CreateReadModifyWriteRamNocOperations(PhysicalMemoryBlock physicalMemoryBlock, int packetSize, DmaSpecialMode dmaSpecialMode)
    {
        var offset = 0;
        while (offset < physicalMemoryBlock.Length)
        {
            var route = physicalMemoryBlock.Locator.Route.ToArray();
            var size = CalculateMaxBytesToWrite(physicalMemoryBlock.Length - offset,
                BufferManager.MaxOutgoingDataSize, 6, route.Length, BufferManager);

            // For width 4 each step is rounded down to whole words, for example 231 to 228, so
            // every later offset stays word-aligned.
            size = physicalMemoryBlock.Width == 4 ? (size / physicalMemoryBlock.Width) * physicalMemoryBlock.Width : size;
            var memoryOffsetStep = physicalMemoryBlock.Width == 4 ? 4 : 1;

            var data = physicalMemoryBlock.GetWriteData(offset, size, memoryOffsetStep);
            var routeOffset = physicalMemoryBlock.Locator.Offset;
            var addressOffset = physicalMemoryBlock.Address + offset;
            
            // Data longer than packetSize is split into two packets, and the second one targets
            // addressOffset plus half of packetSize, not plus packetSize.
            if (data.Length <= packetSize)
            {
                yield return AuroraOperationFactory.CreateRamDmaReadModifyWrite(route, routeOffset, addressOffset, data, dmaSpecialMode);
            }
            else
            {
                yield return AuroraOperationFactory.CreateRamDmaReadModifyWrite(route, routeOffset, addressOffset, data.Take(packetSize).ToArray(), dmaSpecialMode);
                yield return AuroraOperationFactory.CreateRamDmaReadModifyWrite(route, routeOffset, addressOffset + (packetSize / 2), data.Skip(packetSize).ToArray(), dmaSpecialMode);
            }
            
            // This is logged after the packets are yielded, so it appears only once the consumer
            // has moved past them.
            Logger?.Info(() => $"RamDmaReadModify Route:{BitConverter.ToString(route)} Offset:{addressOffset:X} Length:{data.Length}");

            offset += size;
        }
    }

    /// <summary>
    /// NVRAM file counterpart of the RAM version; a block without a file index yields an empty
    /// sequence instead of failing.
    /// </summary>
    protected IEnumerable<IOperationAurora> CreateReadModifyWriteNvramFileOperations(PhysicalMemoryBlock physicalMemoryBlock, int packetSize)
    {
        if (!physicalMemoryBlock.Locator.FileIndex.HasValue)
        {
            yield break;
        }

        var fileIndex = physicalMemoryBlock.Locator.FileIndex.Value;
        var offset = 0;
        while (offset < physicalMemoryBlock.Length)
        {
            // Route bytes are not counted here (dynamic overhead 0), unlike in the cap the caller
            // passes in as packetSize.
            var size = CalculateMaxBytesToWrite(physicalMemoryBlock.Length - offset,
                BufferManager.MaxOutgoingDataSize, 9, 0, BufferManager);

            var data = physicalMemoryBlock.GetWriteData(offset, size, physicalMemoryBlock.Width);
            var addressOffset = physicalMemoryBlock.Address + offset;

            if (data.Length <= packetSize)
            {
                yield return AuroraOperationFactory.CreateWriteNvramFileAndUpdateCrc(fileIndex, addressOffset, data, WriteFileMode.ReadModifyWrite8Bit, Array.Empty<int>());
            }
            else
            {
                var preCorruptedOffsets = Array.Empty<int>();
                yield return AuroraOperationFactory.CreateWriteNvramFileAndUpdateCrc(fileIndex, addressOffset, data.Take(packetSize).ToArray(), WriteFileMode.ReadModifyWrite8Bit, preCorruptedOffsets);
                // Same split rule as the RAM version: the second part starts packetSize / 2 past
                // addressOffset.
                yield return AuroraOperationFactory.CreateWriteNvramFileAndUpdateCrc(fileIndex, addressOffset + packetSize / 2, data.Skip(packetSize).ToArray(), WriteFileMode.ReadModifyWrite8Bit, preCorruptedOffsets);
            }
            
            Logger?.Info(() => $"WriteNvramFileAndUpdateCrc(ReadModifyWrite) fileIndex:{fileIndex} offset:{addressOffset} length:{size}");

            offset += size;
        }
    }

    protected override IEnumerable<IOperationAurora> CollectActivateControlVectorOperations(PhysicalMemoryBlock block)
    {
        // The explicit cast throws InvalidCastException for any other locator kind; the file index
        // below comes from the block's first two cells.
        var locator = (ControlVectorActivationRamLocator)block.Locator;

        var command = CommandEventFactory.CreateCommand("app_commands.fitting_support.activate_control_vector");
        command.SetInput("ram_vector_address", locator.StartAddress);
        command.SetInput("nvram_file_index", GetUint16(block));
        command.SetInput("ram_pointer_address", locator.PointerAddress);
        
        yield return CustomCommandFactory.Create<IOperationAurora>(command);
    }

    protected override IEnumerable<IOperationAurora> CollectActivateRegionOperations(PhysicalMemoryBlock block)
    {
        // Same pattern as the control vector command, but it passes the region locator's Address
        // and no pointer address.
        var locator = (RegionActivationRamLocator)block.Locator;

        var command = CommandEventFactory.CreateCommand("app_commands.fitting_support.activate_region");
        command.SetInput("ram_control_address", locator.Address);
        command.SetInput("nvram_file_index", GetUint16(block));
        
        yield return CustomCommandFactory.Create<IOperationAurora>(command);
    }

    /// <summary>
    /// Emits one DMA operation per chunk built by GetOptimizedDataChunks.
    /// </summary>
    private IEnumerable<IOperationAurora> CreateRamNocOperations(List<List<OperationSchedulerDataBlock>> chunks,
        PhysicalMemoryBlock physicalMemoryBlock, DmaSpecialMode dmaSpecialMode, DmaDataWidth dmaDataWidth)
    {
        if (!chunks.Any())
        {
            yield break;
        }

        foreach (var chunk in chunks)
        {
            // Sums cells rather than blocks, so three 4-cell blocks give 12.
            var chunkWriteCellSize = chunk.Sum(block => block.Cells.Count);
            // Chunk addresses are absolute, so subtracting the block address gives a relative
            // offset; for example, a block at 0x100 and a chunk at 0x108 give 8.
            var chunkStartOffset = chunk.First().Address - physicalMemoryBlock.Address;
            
            // Whenever a packet of data is marked as 32-bit, between each value we need to skip 3 bytes in the physical block along with 1 byte for the first normally
            var memoryOffsetStep = physicalMemoryBlock.Width == 4 ? 4 : 1;
            
            var data = physicalMemoryBlock.GetWriteData(chunkStartOffset, chunkWriteCellSize, memoryOffsetStep);

            var route = physicalMemoryBlock.Locator.Route.ToArray();
            var routeOffset = physicalMemoryBlock.Locator.Offset;

            // A single read-modify-write block makes the whole chunk read-modify-write.
            if (chunk.Any(block => block.IsReadModifyWrite))
            {
                // The target is the chunk's absolute start address, not the relative offset used
                // for GetWriteData.
                yield return AuroraOperationFactory.CreateRamDmaReadModifyWrite(route, routeOffset,chunk.First().Address, data, dmaSpecialMode);
            }
            else
            {
                yield return AuroraOperationFactory.CreateRamDmaWrite(route, routeOffset,chunk.First().Address, data, dmaDataWidth);
            }
        }
    }
    
    /// <summary>
    /// Same per-chunk emission for NVRAM files; a missing file index produces no operations.
    /// </summary>
    private IEnumerable<IOperationAurora> CreateNvramFileOperations(
        List<List<OperationSchedulerDataBlock>> chunks, PhysicalMemoryBlock physicalMemoryBlock)
    {
        if (!chunks.Any())
        {
            yield break;
        }

        if (!physicalMemoryBlock.Locator.FileIndex.HasValue)
        {
            yield break;
        }

        var fileIndex = physicalMemoryBlock.Locator.FileIndex.Value;

        foreach (var chunk in chunks)
        {
            var chunkSize = chunk.Sum(block => block.Cells.Count);
            var chunkStartOffset = chunk.First().Address - physicalMemoryBlock.Address;
            
            // Unlike the RAM path, the block's width is passed directly as the step.
            var data = physicalMemoryBlock.GetWriteData(chunkStartOffset, chunkSize, physicalMemoryBlock.Width);

            if (chunk.Any(block => block.IsReadModifyWrite))
            {
                yield return AuroraOperationFactory.CreateWriteNvramFileAndUpdateCrc(fileIndex, chunk.First().Address, data, WriteFileMode.ReadModifyWrite8Bit, Array.Empty<int>());
            }
            else
            {
                yield return AuroraOperationFactory.CreateWriteNvramFileAndUpdateCrc(fileIndex, chunk.First().Address, data, WriteFileMode.NormalMode, Array.Empty<int>());
            }
        }
    }

    /// <summary>
    /// Splits the cells into write units: four consecutive cells for width 4, otherwise one cell
    /// each; for example, width 4 with 12 cells at 0x100 gives blocks at 0x100, 0x104 and 0x108.
    /// </summary>
    private IList<OperationSchedulerDataBlock> GetDataBlocks(PhysicalMemoryBlock physicalMemoryBlock)
    {
        var step = physicalMemoryBlock.Width == 4 ? 4 : 1;
        var blocks = new List<OperationSchedulerDataBlock>();
        
        for (var offset = 0; offset < physicalMemoryBlock.Cells.Count; offset += step)
        {
            var block = new OperationSchedulerDataBlock { Cells = new List<PhysicalMemoryCell>(), Address = physicalMemoryBlock.Address + offset };

            for (var byteOffset = 0; byteOffset < step; byteOffset++)
            {
                block.Cells.Add(physicalMemoryBlock.Cells[offset + byteOffset]);
            }

            blocks.Add(block);
        }

        return blocks;
    }

    /// <summary>
    /// Returns 21 fixed bytes (15 payload plus 6 server index) plus the enum's numeric value plus
    /// the route length.
    /// </summary>
    private int GetOverhead(int routeLength, OperationOverheadAurora overheadType)
    {
        var payloadLength = 15;
        const int serverIndexFieldSize = 6;
        var functionLength = (int)overheadType + routeLength;

        return payloadLength + serverIndexFieldSize + functionLength;
    }

    /// <summary>
    /// Takes the smallest of four limits: the transmit packet and the instrument receive buffer,
    /// each minus transport overhead, 6 server-index bytes and command overhead; and scratchpad and
    /// cyclic memory, each minus command overhead and 1 marker byte. For example, tx 256, transport
    /// 10 and command 6+3 give 231, and a scratchpad of 300 gives 290, so 231 goes to
    /// CalculatePacketSize.
    /// </summary>
    private int CalculateMaxBytesToWrite(int remainingBytes, int maxTxPacketSize, int staticCommandOverhead, int dynamicCommandOverhead, IBufferManager bufferManager)
    {
        const int serverIndexFieldSize = 6;
        const int markerTokenSize = 1;

        var outgoingOverhead = bufferManager.TransportOutgoingOverhead;
        var commandOverhead = staticCommandOverhead + dynamicCommandOverhead;
        
        var numOfBytesToWrite =  Math.Min(maxTxPacketSize - outgoingOverhead - serverIndexFieldSize - commandOverhead,
            bufferManager.InstrumentRxBufferSize - outgoingOverhead - serverIndexFieldSize - commandOverhead);
        
        numOfBytesToWrite = Math.Min(numOfBytesToWrite, bufferManager.ScratchpadSize - commandOverhead - markerTokenSize);
        numOfBytesToWrite = Math.Min(numOfBytesToWrite, bufferManager.CyclicMemorySize - commandOverhead - markerTokenSize);

        // A non-positive cap means the buffers cannot even hold the overhead; throwing here stops
        // the stepping loops from advancing by zero.
        if (numOfBytesToWrite <= 0)
        {
            throw new InvalidOperationException("numOfBytesToWrite must be positive number");
        }

        numOfBytesToWrite = CalculatePacketSize(numOfBytesToWrite);

        // The clamp to remainingBytes comes last, so a short tail gives a smaller size than the
        // cap.
        return Math.Min(remainingBytes, numOfBytesToWrite);
    }

    /// <summary>
    /// Combines the first two cells big-endian, so 0x01 and 0x2C give 300; it throws unless both
    /// cells have Valid equal to 255.
    /// </summary>
    private int GetUint16(PhysicalMemoryBlock memoryBlock)
    {
        if (memoryBlock.Cells[0].Valid != 255 || memoryBlock.Cells[1].Valid != 255)
        {
            throw new InvalidOperationException("Attempt to write incomplete data!");
        }

        return (memoryBlock.Cells[0].Value << 8) | memoryBlock.Cells[1].Value;
    }

    /// <summary>
    /// Greedy pass over the data blocks. At each index it measures the run of gap blocks, keeps
    /// those gaps only if IncludeInChunk allows, then takes up to packetSize / WriteSize following
    /// blocks that share the current block's read-modify-write flag. The run is appended to the
    /// latest chunk if either append check passes; otherwise it starts a new chunk.
    /// </summary>
    private List<List<OperationSchedulerDataBlock>> GetOptimizedDataChunks(IList<OperationSchedulerDataBlock> blocks,
        int packetSize, int overhead)
    {
        var taken = 0;
        // This holds the most recently started chunk, and it is the same list object stored in
        // chunks, so AddRange grows that chunk in place.
        var smallestChunk = new List<OperationSchedulerDataBlock>();
        var chunks = new List<List<OperationSchedulerDataBlock>>();

        for (var i = 0; i < blocks.Count;)
        {
            var currentChunk = blocks[i];

            var gapsInChunk = blocks
                .Skip(i)
                .TakeWhile(block => block.IsGap)
                .ToList();

            // By default the gaps are skipped: they join no chunk, and their addresses are not
            // written.
            var adjustment = gapsInChunk.Count;
            if (gapsInChunk.IncludeInChunk(packetSize, overhead, smallestChunk))
            {
                adjustment = 0;
            }

            // Blocks per packet; for example, packetSize 231 and WriteSize 4 allow 57 blocks.
            var takeSize = packetSize / currentChunk.WriteSize;
            // The flag is compared with blocks[i] even after gaps are skipped, so the run after
            // skipped gaps can come back empty; the index still advances past the gaps.
            var regularBlocks = blocks
                .Skip(i)
                .Skip(adjustment)
                .TakeWhile((block, index) =>
                    block.IsReadModifyWrite == currentChunk.IsReadModifyWrite && index <= takeSize - 1 )
                .ToList();

            if (smallestChunk.CanAppendToReadModifyWriteChunk(packetSize, overhead, regularBlocks, adjustment))
            {
                smallestChunk.AddRange(regularBlocks);
            }
            else if (smallestChunk.CanAppendToRegularWriteChunk(packetSize, overhead, adjustment, regularBlocks))
            {
                smallestChunk.AddRange(regularBlocks);
            }
            else if (regularBlocks.Any())
            {
                // A new chunk becomes the append target for the runs that follow.
                chunks.Add(regularBlocks);
                smallestChunk = regularBlocks;
            }
            
            // Advances past both the blocks just taken and any skipped gaps.
            taken = regularBlocks.Count + adjustment;
            
            i += taken;
        }

        return chunks;
    }
}
