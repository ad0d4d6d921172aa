using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.Physical;

namespace Syrora.MpHal.Ninjago
{
    /// <summary>
    /// A run of cells starting at Address; a cell Valid value of 0xFF means fully written, 0 means
    /// not written.
    /// </summary>
    internal sealed class OperationSchedulerDataBlock
    {
        public int Address { get; set; }
        public IList<PhysicalMemoryCell> Cells { get; set; }

        /// <summary>
        /// Any cell that is not fully valid needs the old contents merged in, so the block becomes
        /// read-modify-write.
        /// </summary>
        public bool IsReadModifyWrite => Cells.Any(cell => cell.Valid != 0xFF);
        public bool IsGap => Cells.All(cell => cell.Valid == 0);
        /// <summary>
        /// Read-modify-write sends a mask with each data byte, doubling the size: 10 cells cost 20
        /// bytes.
        /// </summary>
        public int WriteSize => IsReadModifyWrite ? Cells.Count * 2 : Cells.Count;

        public override string ToString()
        {
            return $"Cells: {Cells.Count}, IsReadModifyWrite: {IsReadModifyWrite}";
        }
    }

    internal static class OperationSchedulerDataBlockExtensions
    {
        public static List<List<OperationSchedulerDataBlock>> GetAllRegularWriteBlocks(this List<List<OperationSchedulerDataBlock>> chunks)
        {
            return chunks.Where(chunk => chunk.All(block => !block.IsReadModifyWrite)).ToList();
        }

        public static bool HasAnyReadModifyWrite(this List<List<OperationSchedulerDataBlock>> chunks)
        {
            return chunks.Any(chunk => chunk.Any(block => block.IsReadModifyWrite));
        }

        public static bool HasAnyRegularWriteBlocksLargerThanOverhead(this List<List<OperationSchedulerDataBlock>> chunks, int overhead)
        {
            return chunks.GetAllRegularWriteBlocks().Any(block => block.GetWriteSize() > overhead);
        }

        public static int GetWriteSize(this IList<OperationSchedulerDataBlock> chunk)
        {
            // One read-modify-write block makes the whole chunk masked, so every cell counts
            // twice, including regular ones.
            return chunk.Any(block => block.IsReadModifyWrite) ? chunk.Sum(block => block.Cells.Count) * 2 : chunk.Sum(block => block.WriteSize);
        }

        public static int GetWriteSizeAsReadModifyWrite(this IList<OperationSchedulerDataBlock> chunk)
        {
            // Gives the cost if the chunk were masked: 6 regular cells give 12.
            return chunk.HasAnyReadModifyWrite() ? chunk.GetWriteSize() : chunk.GetWriteSize() * 2;
        }

        public static int GetWriteSizeOfRegularWrites(this IList<OperationSchedulerDataBlock> chunk)
        {
            return chunk.Where(block => !block.IsReadModifyWrite).ToList().GetWriteSize();
        }

        public static bool HasAnyReadModifyWrite(this IList<OperationSchedulerDataBlock> chunk)
        {
            return chunk.Any(block => block.IsReadModifyWrite);
        }

        /// <summary>
        /// Returns true if the memory block should be written as read modify write due to the overhead being larger than the memory block size.
        /// </summary>
        public static bool WriteAllDataAsReadModifyWrite(this IList<OperationSchedulerDataBlock> blocks, int overhead, int dataLength, int totalRegularWritesSize)
        {
            // Masking everything is chosen only if overhead is at least the data or regular-write
            // size, no block is a gap, and not every cell is a regular write.
            return (overhead >= dataLength || overhead >= totalRegularWritesSize) && !blocks.Any(block => block.IsGap) && totalRegularWritesSize != dataLength;
        }

        public static bool IncludeInChunk(this IList<OperationSchedulerDataBlock> gaps, int packetSize, int overhead, IList<OperationSchedulerDataBlock> lastChunk)
        {
            return lastChunk.CanAppendToReadModifyWriteChunk(packetSize, overhead, gaps, 0);
        }

        /// <summary>
        /// Returns true if the chunk should be added to the end of the last chunk.
        /// This results in a read/modify/write chunk containing valid data and a gap where the block to be written is completely contained in the last chunk.
        /// </summary>
        public static bool CanAppendToReadModifyWriteChunk(this IList<OperationSchedulerDataBlock> lastChunk, int packetSize, int overhead, IList<OperationSchedulerDataBlock> chunk, int gaps)
        {
            // A small chunk joins a masked last chunk only when its masked size still fits the
            // packet and no gap lies between.
            return chunk.GetWriteSize() < overhead && lastChunk.HasAnyReadModifyWrite() &&
                   lastChunk.GetWriteSize() + chunk.GetWriteSizeAsReadModifyWrite() <= packetSize && gaps == 0;
        }

        /// <summary>
        /// Decides whether or not the chunk should be appended to the last chunk if it is not already non-empty.
        /// This results in a new chunk containing both the data and the gap preceding the new chunk as regular writes.
        /// </summary>
        public static bool CanAppendToRegularWriteChunk(this IList<OperationSchedulerDataBlock> lastChunk, int packetSize, int overhead, int gaps, IList<OperationSchedulerDataBlock> chunk)
        {
            // A small all-regular last chunk absorbs a following masked chunk when their sum fits
            // the packet and no gap separates them.
            return lastChunk.Any() && !lastChunk.HasAnyReadModifyWrite() && gaps == 0 && lastChunk.GetWriteSize() < overhead && lastChunk.GetWriteSizeAsReadModifyWrite() + chunk.GetWriteSize() <= packetSize && chunk.HasAnyReadModifyWrite();
        }

        /// <summary>
        /// Returns true if the nvram must be written as read modify writes due to when all data areas are of overhead size.
        /// </summary>
        public static bool WriteAllDataAsReadModifyWrite(this List<List<OperationSchedulerDataBlock>> chunks, int overhead, int packetSize)
        {
            // Masking all data pays off only when no all-regular chunk exceeds the overhead, some
            // masking is already needed, and the packet is larger than the overhead.
            return !chunks.HasAnyRegularWriteBlocksLargerThanOverhead(overhead) && chunks.HasAnyReadModifyWrite() && packetSize > overhead;
        }
    }
}
