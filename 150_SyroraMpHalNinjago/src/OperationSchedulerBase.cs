/*
 * Builds the flat list of operations for a set of physical memory blocks. GetOperations walks the
 * blocks in collection order and picks one of six abstract collectors by each block's locator
 * kind. Subclasses implement those collectors. The results are concatenated in block order, NVRAM
 * write statistics are logged when debug output is on, and the list is returned as an array. The
 * logger can be null, so every use of it is guarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

using Syrora.MpHal.Ninjago.Protocol;

namespace Syrora.MpHal.Ninjago
{
    internal abstract class OperationSchedulerBase : IOperationScheduler
    {
        private protected readonly ILogger Logger;
        private PhysicalMemoryCollection MemoryBlocks { get; }
        protected IBufferManager BufferManager { get; }
        protected IHICommandEventFactory CommandEventFactory { get; }

        protected OperationSchedulerBase(PhysicalMemoryCollection memoryBlocks, IBufferManager bufferManager, IHICommandEventFactory commandEventFactory)
        {
            MemoryBlocks = memoryBlocks;
            BufferManager = bufferManager;
            CommandEventFactory = commandEventFactory;
            // Logger stays null when no LoggerProvider instance exists.
            Logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
        }

        public IOperation[] GetOperations()
        {
            var operations = new List<IOperation>();

            // The sensor label ends in "Write" only for WriteOperationScheduler; every other
            // subclass reports as "Read". A null sensor is allowed, because a using block skips
            // disposal of null.
            using (Logger?.CreatePerformanceSensor("Ninjago", $"GetOperations{(this is WriteOperationScheduler ? "Write" : "Read")}"))
            {
                foreach (var memoryBlock in MemoryBlocks)
                {
                    IEnumerable<IOperationAurora> collectedOperations;
                    switch (memoryBlock.Locator.Kind)
                    {
                        case LocatorType.ControlVector:
                            collectedOperations = CollectActivateControlVectorOperations(memoryBlock);
                            break;
                        case LocatorType.Region:
                            collectedOperations = CollectActivateRegionOperations(memoryBlock);
                            break;
                        case LocatorType.RamNoc:
                            collectedOperations = CollectRamNocOperations(memoryBlock);
                            break;
                        case LocatorType.Nvram:
                        // Both NVRAM locator kinds share one collector.
                        case LocatorType.NvramIndirect:
                            collectedOperations = CollectNvramFileOperations(memoryBlock);
                            break;
                        case LocatorType.Raw:
                            collectedOperations = CollectRawOperations(memoryBlock);
                            break;
                        case LocatorType.RawFlash:
                            collectedOperations = CollectRawFlashOperations(memoryBlock);
                            break;
                        default: {
                            // An unlisted locator kind throws, and the operations collected so far
                            // are discarded.
                            throw new ArgumentOutOfRangeException();
                        }
                    }

                    // AddRange enumerates the collector's sequence here, so any lazy collector
                    // code runs inside the sensor scope.
                    operations.AddRange(collectedOperations);
                }
            }

            // Logging runs after the sensor is disposed, so it is not part of the measured time.
            LogOperations(operations, Logger);

            return operations.ToArray();
        }

        private static void LogOperations(List<IOperation> operations, ILogger logger)
        {
            // Returning early skips all the LINQ and dictionary work when debug output is off.
            if (logger == null || !logger.IsDebugEnabled)
            {
                return;
            }

            #region NVRAM

            // Only OperationWriteNvramFileAndUpdateCrc operations are summarised; all other
            // operation types are ignored.
            var nvramOperations = operations.OfType<OperationWriteNvramFileAndUpdateCrc>().ToArray();
            if (nvramOperations.Any())
            {
                logger.Debug(() => $"Nvram operations: {nvramOperations.Length}." +
                                   $"\r\nNVRAM data includes mask when RWM: {nvramOperations.Sum(o => o.Data.Length)}.");
                // A histogram mapping each operation Length to the number of operations with that
                // length.
                var counters = new Dictionary<int, int>();

                foreach (var o in nvramOperations)
                {
                    // Count distribution of lengths
                    if (!counters.TryGetValue(o.Length, out var count))
                    {
                        counters[o.Length] = 1;
                    }
                    else
                    {
                        // The prefix increment updates the local count, which is then stored back.
                        // For example, the third operation of length 16 turns 2 into 3.
                        counters[o.Length] = ++count;
                    }

                    logger.Debug(() =>
                        $"FileIndex = {o.Index} , Offset = {o.Offset}, Length = {o.Length}, RMW = :{o.Mode == WriteFileMode.ReadModifyWrite8Bit}");
                }

                logger.Debug("NVRAM distribution:");

                // Histogram entries are logged in ascending order of length.
                foreach (var entry in counters.OrderBy(k => k.Key))
                {
                    logger.Debug(() => $"{entry.Key} : {entry.Value}");
                }
            }

            #endregion
        }

        internal int CalculatePacketSize(int maxPacketSize)
        {
            // Integer division truncates, so the result is rounded down to a multiple of 8. For
            // example, 1003 gives 125 * 8 = 1000, and 7 gives 0.
            return maxPacketSize / 8 * 8;
        }

        /// <summary>
        /// Each collector receives one block whose locator kind matches its name and returns that
        /// block's operations.
        /// </summary>
        protected abstract IEnumerable<IOperationAurora> CollectActivateRegionOperations(PhysicalMemoryBlock memoryBlock);
        protected abstract IEnumerable<IOperationAurora> CollectActivateControlVectorOperations(PhysicalMemoryBlock memoryBlock);
        protected abstract IEnumerable<IOperationAurora> CollectRamNocOperations(PhysicalMemoryBlock physicalMemoryBlock);
        protected abstract IEnumerable<IOperationAurora> CollectNvramFileOperations(PhysicalMemoryBlock physicalMemoryBlock);
        protected abstract IEnumerable<IOperationAurora> CollectRawOperations(PhysicalMemoryBlock physicalMemoryBlock);
        protected abstract IEnumerable<IOperationAurora> CollectRawFlashOperations(PhysicalMemoryBlock memoryBlock);

    }
}
