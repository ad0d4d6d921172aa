/*
 * Turns finished protocol operations into memory blocks. Extract runs a new extractor over each
 * operation, and each Accept call lands in the Visit overload for that operation's type, which
 * appends a block to the shared Blocks collection. RAM DMA and NVRAM reads, and the CRC-updating
 * NVRAM file write, copy the operation's data under a locator built from its fields. The other
 * writes add nothing, while target, file system, Aurora and custom operations throw. UTL
 * operations take their bytes from the parent command's results and place them using the locator
 * of the block stored as that command's context.
 */
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Protocol;
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.Ninjago.Protocol.UTL;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// Its only state is Blocks, so one instance gathers the results of every operation it visits;
    /// Extract makes a new instance per call.
    /// </summary>
    public class ResultExtractor : IOperationVisitor
    {
        public PhysicalMemoryCollection Blocks { get; private set; }

        public ResultExtractor()
        {
            Blocks = new PhysicalMemoryCollection();
        }

        /// <summary>
        /// Any exception thrown by a Visit overload escapes this loop, so one unsupported operation
        /// in the sequence ends extraction with no result returned.
        /// </summary>
        public static PhysicalMemoryCollection Extract(IEnumerable<IOperation> operations)
        {
            var extractor = new ResultExtractor();
            foreach (var op in operations)
                op.Accept(extractor);
            return extractor.Blocks;
        }

        // Operation Nvram\Ram read result

        public void Visit(OperationReadRamDma operation)
        {
            var locator = new Locator()
            {
                Kind = LocatorType.Ram,
                Offset = operation.Offset,
                Route = new Route(operation.Route)
            };
            // The last PhysicalMemoryBlock argument is 4 only for the ThirtyTwoTo32 data width and
            // 1 for every other width; the NVRAM handlers below always pass 1.
            var addrFormat = operation.DataWidth == DmaDataWidth.ThirtyTwoTo32 ? 4 : 1;
            var block = new PhysicalMemoryBlock(locator, operation.Address, operation.Data.Length, addrFormat);
            block.InitializeDataBuffer(operation.Data);
            Blocks.AddBlock(block);
        }

        public void Visit(OperationReadNvramFile operation)
        {
            var locator = new Locator()
            {
                Kind = LocatorType.NvramFile,
                FileIndex = operation.Index
            };
            // File reads are located by the file index in the locator and by the operation's
            // offset within that file, not by an absolute address.
            var block = new PhysicalMemoryBlock(locator, operation.Offset, operation.Data.Length, 1);
            block.InitializeDataBuffer(operation.Data);
            Blocks.AddBlock(block);
        }

        public void Visit(OperationReadRawNvram operation)
        {
            var locator = new Locator()
            {
                Kind = LocatorType.RawNvram
            };
            // Raw NVRAM carries no index or route, so the block's position rests on the
            // operation's address alone.
            var block = new PhysicalMemoryBlock(locator, operation.Address, operation.Data.Length, 1);
            block.InitializeDataBuffer(operation.Data);
            Blocks.AddBlock(block);
        }

        public void Visit(OperationReadNvramFileAndCheckCrc operation)
        {
            var locator = new Locator()
            {
                Kind = LocatorType.NvramFile,
                FileIndex = operation.Index
            };
            var block = new PhysicalMemoryBlock(locator, operation.Offset, operation.Data.Length, 1);
            block.InitializeDataBuffer(operation.Data);
            Blocks.AddBlock(block);
        }

        public void Visit(OperationWriteNvramFileAndUpdateCrc operation)
        {
            var locator = new Locator()
            {
                Kind = LocatorType.NvramFile,
                FileIndex = operation.Index
            };
            // Unlike the other writes, this one yields a block holding the data it wrote, so that
            // content appears in the result.
            var block = new PhysicalMemoryBlock(locator, operation.Offset, operation.Data.Length, 1);
            block.InitializeDataBuffer(operation.Data);
            Blocks.AddBlock(block);
        }

        // Operation Nvram\Ram write response results

        public void Visit(OperationWriteRamDma operation)
        {
            // Nothing to do
        }

        public void Visit(OperationWriteRawNvram operation)
        {
            // Nothing to do
        }

        public void Visit(OperationWriteNvramFile operation)
        {
            // Nothing to do
        }

        // Operation Partition info

        public void Visit(OperationTargetParams operation)
        {
            // Operations with no memory content stop extraction with NotSupportedException rather
            // than being skipped.
            throw new NotSupportedException("Cannot extract result for this operation type");
        }

        public void Visit(OperationGetFileSystemInfo operation)
        {
            throw new NotSupportedException("Cannot extract result for this operation type");
        }

        public void Visit(OperationAurora operation)
        {
            throw new NotSupportedException("Cannot extract result for this operation type");
        }

        public void Visit(OperationCustom operation)
        {
            throw new InvalidOperationException("Unexpected visitor use of OperationCustom");
        }

        public void Visit(UtlOperation operation)
        {
            var hiCommand = operation.ParentHiCommand;
            // The parent command's context must be the requested PhysicalMemoryBlock; any other
            // context, or none, makes this cast null.
            var requestedBlock = hiCommand.Context as PhysicalMemoryBlock;

            if (requestedBlock == null)
                return; // Being accessed outside a requested read

            var handle = requestedBlock.Locator;

            // Locator types not listed below match no case and add no block.
            switch (handle)
            {
                // both ram and nvram scope records have the same result returned
                case ScopeRecordSelectionRamLocator _:
                    {
                        int key = hiCommand.GetResult<int>("record_key");
                        // The key is stored big-endian in two bytes and bits above 16 are dropped:
                        // a key of 0x1234 gives {0x12, 0x34}, and 0x12345 gives {0x23, 0x45}.
                        var data = new byte[] { (byte)(key >> 8), (byte)key };
                        // RAM scope records are placed at address 0, while the NVRAM case keeps
                        // the requested block's address.
                        var recordBlock = new PhysicalMemoryBlock(requestedBlock.Locator, 0, data.Length, requestedBlock.Width);
                        recordBlock.InitializeDataBuffer(data);
                        Blocks.AddBlock(recordBlock);
                        break;
                    }

                case ScopeRecordSelectionNvramLocator _:
                    {
                        int key = hiCommand.GetResult<int>("record_key");
                        var data = new byte[] { (byte)(key >> 8), (byte)key };
                        var recordBlock = new PhysicalMemoryBlock(requestedBlock.Locator, requestedBlock.Address, data.Length, requestedBlock.Width);
                        recordBlock.InitializeDataBuffer(data);
                        Blocks.AddBlock(recordBlock);
                        break;
                    }

                case ActionContentRamLocator _:
                case ActionContentNvramLocator _:
                case CoreDumpDataLocator _:
                case CoreDumpMetaLocator _:
                case EffectContentRamLocator _:
                case EffectContentNvramLocator _:
                case HiidNvramLocator _:
                    {
                        var data = hiCommand.GetResult<byte[]>("content_data");
                        // Content is placed at the offset the command was given as input, not at
                        // the requested block's own address, so a partial read lands at its own
                        // position.
                        var requestedOffset = (int)hiCommand.Input["offset"];
                        var recordBlock = new PhysicalMemoryBlock(requestedBlock.Locator, requestedOffset, data.Length, requestedBlock.Width);
                        recordBlock.InitializeDataBuffer(data);
                        Blocks.AddBlock(recordBlock);
                        break;
                    }
                case EffectStateSelectionRamLocator _:
                case EffectStateSelectionNvramLocator _:
                    {
                        // Same two-byte big-endian packing as the record keys, but read from the
                        // state_key result.
                        int key = hiCommand.GetResult<int>("state_key");
                        var data = new byte[] { (byte)(key >> 8), (byte)key };
                        var recordBlock = new PhysicalMemoryBlock(requestedBlock.Locator, requestedBlock.Address, data.Length, requestedBlock.Width);
                        recordBlock.InitializeDataBuffer(data);
                        Blocks.AddBlock(recordBlock);
                        break;
                    }
            }
        }
    }
}
