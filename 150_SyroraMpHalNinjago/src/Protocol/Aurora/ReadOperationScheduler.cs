using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>   Scheduler for generating read operations for Ninjago (Aurora). </summary>
    /// <seealso cref="OperationSchedulerBase"/>
    internal class ReadOperationScheduler : OperationSchedulerBase
    {
        public ReadOperationScheduler(PhysicalMemoryCollection memoryBlocks, IBufferManager bufferManager, IHICommandEventFactory commandEventFactory)
            : base(memoryBlocks, bufferManager, commandEventFactory)
        {
        }

        /// <summary>
        /// Collects raw NVRAM operations (dynamic headers).
        /// </summary>
        /// <param name="physicalMemoryBlock"> Block of physical memory.</param>
        /// <returns>   An enumerator that allows foreach to be used to process the operations
        /// in this collection. </returns>
        protected override IEnumerable<IOperationAurora> CollectRawOperations(PhysicalMemoryBlock physicalMemoryBlock)
        {
            // Split the read operation into multiple read operations depending on the maximum packet size
            var offset = 0;
            // The loop ends exactly at Length because each chunk is clamped to the remaining
            // bytes, and a zero-length block yields no operations.
            while (offset < physicalMemoryBlock.Length)
            {
                // The 7 bytes are the static overhead of the raw NVRAM read command, and there is
                // no dynamic overhead because this command carries no route.
                var size = CalculateMaxBytesToRead(physicalMemoryBlock.Length - offset, BufferManager.MaxIngoingDataSize,
                    7, 0);
                var addressOffset = physicalMemoryBlock.Address + offset;
                Logger?.Info(() => $"RawNvramRead offset:{addressOffset} length:{size}",
                    nameof(CollectRawOperations));

                yield return AuroraOperationFactory.CreateRawNvramRead(addressOffset, size);
                offset += size;
            }
        }
        /// <summary>
        /// Collects raw flash operations (dynamic headers).
        /// </summary>
        /// <param name="memoryBlock">  The physical memory block. </param>
        /// <returns>   An enumerator that allows foreach to be used to process the operations
        /// in this collection. </returns>
        protected override IEnumerable<IOperationAurora> CollectRawFlashOperations(PhysicalMemoryBlock memoryBlock)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Collects ram noc operations (static headers).
        /// </summary>
        /// <param name="physicalMemoryBlock">  Block of physical memory. </param>
        /// <returns>   An enumerator that allows foreach to be used to process the operations
        /// in this collection. </returns>
        protected override IEnumerable<IOperationAurora> CollectRamNocOperations(PhysicalMemoryBlock physicalMemoryBlock)
        {
            // Only 4-byte-wide blocks must be whole multiples of the width, since a chunk that
            // split a word could not be read with W4 transfers.
            if (physicalMemoryBlock.Width == 4 && physicalMemoryBlock.Length % physicalMemoryBlock.Width != 0)
            {
                throw new InvalidOperationException("RAM data blocks should be divisible by the defined width");
            }
            // Any width other than 4 falls back to byte-wise DMA transfers.
            var dataWidth = physicalMemoryBlock.Width == 4 ? DmaDataWidth.W4 : DmaDataWidth.W1;
            var offset = 0;
            while (offset < physicalMemoryBlock.Length)
            {
                var route = physicalMemoryBlock.Locator.Route.ToArray();

                // The route bytes travel inside every command, so its length counts as dynamic
                // overhead and makes each chunk smaller.
                var size = CalculateMaxBytesToRead(physicalMemoryBlock.Length - offset, BufferManager.MaxIngoingDataSize,
                    6, route.Length);
                Logger?.Info(() => $"RamDmaRead Route:{BitConverter.ToString(route)} offset:{physicalMemoryBlock.Address + offset:X} length:{size}",
                    nameof(CollectRamNocOperations));
                yield return AuroraOperationFactory.CreateRamDmaRead(route,
                    physicalMemoryBlock.Locator.Offset, physicalMemoryBlock.Address + offset, size, dataWidth);
                offset += size;
            }
        }

        /// <summary>
        /// Collects NVRAM file operations (dynamic headers).
        /// </summary>
        /// <param name="physicalMemoryBlock">  Block of physical memory. </param>
        /// <returns>   An enumerator that allows foreach to be used to process the operations
        /// in this collection. </returns>
        protected override IEnumerable<IOperationAurora> CollectNvramFileOperations(PhysicalMemoryBlock physicalMemoryBlock)
        {
            // A block without a file index yields no operations at all, rather than an error.
            if (!physicalMemoryBlock.Locator.FileIndex.HasValue)
            {
                yield break;
            }

            var fileIndex = physicalMemoryBlock.Locator.FileIndex.Value;

            var offset = 0;
            while (offset < physicalMemoryBlock.Length)
            {
                // The 8 bytes are the static overhead of the file read that includes the CRC
                // check.
                var size = CalculateMaxBytesToRead(physicalMemoryBlock.Length - offset, BufferManager.MaxIngoingDataSize,
                    8, 0);

                Logger?.Info(() =>
                        $"ReadNvramFileAndCheckCrc fileIndex:{physicalMemoryBlock.Locator.FileIndex.Value} offset:{physicalMemoryBlock.Address + offset} length:{size}",
                    nameof(CollectNvramFileOperations));
                yield return AuroraOperationFactory.CreateReadNvramFileAndCheckCrc(
                    fileIndex, physicalMemoryBlock.Address + offset, size);
                offset += size;
            }
        }

        
        /// <summary>
        /// Returns the largest chunk that fits the smallest of the receive packet, the instrument
        /// transmit buffer, the scratchpad and cyclic memory, after subtracting overhead. For
        /// example, with a 256-byte receive packet and static overhead 7, the first bound is 256 -
        /// 4 - 6 - 7 = 239.
        /// </summary>
        private int CalculateMaxBytesToRead(int remainingBytes, int maxRxPacketSize, int staticCommandOverhead, int dynamicCommandOverhead)
        {
            // The opcode and execution-status sizes only reduce the packet-based limits, because
            // they only appear in transported packets.
            var opCodeSize = 4;
            var cmdExeStatusSize = 6;
            var totalCommandOverhead = staticCommandOverhead + dynamicCommandOverhead;
            var numOfBytesToRead = (new[] {
                maxRxPacketSize - opCodeSize - cmdExeStatusSize - totalCommandOverhead,
                BufferManager.InstrumentTxBufferSize - opCodeSize - cmdExeStatusSize - totalCommandOverhead,
                BufferManager.ScratchpadSize - totalCommandOverhead,
                BufferManager.CyclicMemorySize - totalCommandOverhead
            }).Min();
            // If the overhead alone fills a buffer, no chunk can ever make progress, so the
            // callers' loops would never end.
            if (numOfBytesToRead <= 0)
            {
                throw new InvalidOperationException("numOfBytesToRead must be positive number");
            }

            // The limit is rounded through CalculatePacketSize before being clamped to the
            // remaining bytes, so only the last chunk can be shorter.
            numOfBytesToRead = CalculatePacketSize(numOfBytesToRead);
            return Math.Min(remainingBytes, numOfBytesToRead);
        }

        /// <summary>
        /// Collects activate region operations (dynamic headers).
        /// </summary>
        /// <param name="memoryBlock"> Block of physical memory. </param>
        protected override IEnumerable<IOperationAurora> CollectActivateRegionOperations(
            PhysicalMemoryBlock memoryBlock)
        {
            throw new NotSupportedException("ReadOperationScheduler does not support CollectActivateRegionOperations");
        }

        /// <summary>
        /// Collects activate control vector operations (dynamic headers).
        /// </summary>
        /// <param name="memoryBlock">  Block of physical memory. </param>
        protected override IEnumerable<IOperationAurora> CollectActivateControlVectorOperations(
            PhysicalMemoryBlock memoryBlock)
        {
            throw new NotSupportedException("ReadOperationScheduler does not support CollectActivateControlVectorOperations");
        }
    }
}
