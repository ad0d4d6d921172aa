/*
 * Keeps sparse byte-addressed memory as blocks grouped by Locator in a sorted dictionary, each
 * group held in a list kept in block order, and moves variable values into and out of those bytes.
 * AddBlock inserts a block and merges it with any neighbour it touches or overlaps, so a later
 * lookup can find one covering block; ClearBlock invalidates bytes. DistributeLogicalValue encodes
 * a variable's values into cells through its bit mask and byte order, and CombineLogicalValue
 * decodes them back. Both need GetMemoryBlock to find a single block covering the variable. Each
 * cell pairs a Value byte with a Valid byte whose set bits mark the known bits.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Physical {

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Syrora.MpHal.MetaxRuntimeModel.Util;

    /// <summary>
    /// Class represents a collection of sparse memory.
    /// </summary>
    public class PhysicalMemoryCollection : IEnumerable<PhysicalMemoryBlock> {

        /// <summary>
        /// Keyed by locator. Each list stays ordered because blocks are inserted at BinarySearch's
        /// position, which GetMemoryBlock relies on.
        /// </summary>
        private readonly SortedDictionary<Locator, List<PhysicalMemoryBlock>> blocks;

        public PhysicalMemoryCollection() {
            this.blocks =
                new SortedDictionary<Locator, List<PhysicalMemoryBlock>>();
        }

        /// <summary>
        /// Only blocks under the same locator are touched, and unknown locators are ignored. Cells
        /// are cleared in place, so blocks keep their extents and only Value and Valid become zero.
        /// </summary>
        public void ClearBlock(PhysicalMemoryBlock sourceBlock) {
            ArgumentNullException.ThrowIfNull(sourceBlock, nameof(sourceBlock));
            if (sourceBlock.Locator == null) {
                throw new ArgumentNullException(
                    nameof(sourceBlock),
                    "Missing locator");
            }
            if (!this.blocks.TryGetValue(sourceBlock.Locator, out var blocks)) {
                return;
            }
            var overlappingCells = blocks.SelectMany(
                locatorBlock => SelectOverlappingCells(locatorBlock, sourceBlock));
            foreach(var cell in overlappingCells) {
                ClearCell(cell);
            }
        }

        private IEnumerable<PhysicalMemoryCell> SelectOverlappingCells(
            PhysicalMemoryBlock locatorBlock,
            PhysicalMemoryBlock sourceBlock)
        {
            // Example: an existing block at 100 with length 16 and a source at 104 with length 8
            // give the overlap 104..111, so 4 cells are skipped and 8 taken.
            int overlappingStartAddress = Math.Max(sourceBlock.Address, locatorBlock.Address);
            int sourceEndAddress = sourceBlock.Address + sourceBlock.Length - 1;
            int locatorEndAddress = locatorBlock.Address + locatorBlock.Length - 1;
            int overlappingEndAddress = Math.Min(sourceEndAddress, locatorEndAddress);

            // When the source starts before the existing block this is negative, and Skip treats a
            // negative count as zero, which is the correct start. A non-overlapping source gives a
            // length of zero or less, and Take then returns nothing.
            int normalizedStartAddress = sourceBlock.Address - locatorBlock.Address;

            int overlappingLength = overlappingEndAddress - overlappingStartAddress + 1;

            return locatorBlock.Cells
                .Skip(normalizedStartAddress)
                .Take(overlappingLength);
        }

        private static void ClearCell(PhysicalMemoryCell destination) {
            destination.Valid = 0;
            destination.Value = 0;
        }

        public void AddBlock(PhysicalMemoryBlock memoryBlock) {
            ArgumentNullException.ThrowIfNull(memoryBlock, nameof(memoryBlock));
            if (memoryBlock.Locator == null) {
                throw new ArgumentNullException(
                    nameof(memoryBlock),
                    "Missing locator");
            }

            // A new locator starts its own list with this block and has nothing to merge.
            if (!this.blocks.TryGetValue(
                    memoryBlock.Locator,
                    out var representedBlocksForLocator))
            {
                representedBlocksForLocator = new List<PhysicalMemoryBlock>();
                this.blocks.Add(memoryBlock.Locator, representedBlocksForLocator);
                representedBlocksForLocator.Add(memoryBlock);
                return;
            }

            // The insertion point is the position the block takes in the list order. An exact
            // match returns its index; otherwise the result is the bitwise complement of the
            // negative value.
            var index = representedBlocksForLocator.BinarySearch(memoryBlock);
            int insertionIndex = (index >= 0)
                ? index
                : ~index;
            var previousBlock = insertionIndex > 0
                ? representedBlocksForLocator[insertionIndex - 1]
                : null;
            // Merges when the previous block's exclusive end reaches the new start, so adjacent
            // blocks join too. Previous at 0 with length 8 and new at 8 with length 4 give a block
            // at 0 with length max(8 - 0 + 4, 8) = 12. The merged width is the smaller of the two.
            if (previousBlock != null &&
                previousBlock.Address + previousBlock.Length >= memoryBlock.Address &&
                NocBlockHasSameWidthCondition(previousBlock, memoryBlock)) {
                int length = Math.Max(
                        memoryBlock.Address - previousBlock.Address + memoryBlock.Length,
                        previousBlock.Length);
                int width = Math.Min(previousBlock.Width, memoryBlock.Width);
                var mergedBlock = new PhysicalMemoryBlock(
                    previousBlock.Locator,
                    previousBlock.Address,
                    length,
                    width);
                int blockOffset = memoryBlock.Address - previousBlock.Address;
                // Cell buffers are built only when either side has data; otherwise the merged
                // block covers the range without cells.
                if (previousBlock.Cells.Any() || memoryBlock.Cells.Any())
                {
                    mergedBlock.InitializeDataBuffer();

                    // Adding what has no overlap to merged block
                    for (int i = 0; i < blockOffset && i < previousBlock.Cells.Count; i++) {
                        var sourceCell = previousBlock.Cells[i];
                        var destinationCell = mergedBlock.Cells[i];
                        MergeCells(destinationCell, sourceCell);
                    }

                    // In the overlap the previous cell is merged first and the new cell second, so
                    // the new block's valid bits win.
                    for (int i = blockOffset; i < blockOffset + memoryBlock.Cells.Count; i++) {
                        var sourceCell = memoryBlock.Cells[i - blockOffset];
                        var destinationCell = mergedBlock.Cells[i];
                        if (i < previousBlock.Cells.Count) {
                            MergeCells(destinationCell, previousBlock.Cells[i]);
                        }
                        MergeCells(destinationCell, sourceCell);
                    }

                    // Adding what is left in previous block
                    for (int i = blockOffset + memoryBlock.Cells.Count; i < previousBlock.Cells.Count; i++) {
                        var sourceCell = previousBlock.Cells[i];
                        var destinationCell = mergedBlock.Cells[i];
                        MergeCells(destinationCell, sourceCell);
                    }
                }

                memoryBlock = mergedBlock;
                // The previous block is replaced by the merged one, so the insertion index moves
                // back to where the previous block stood.
                representedBlocksForLocator.RemoveAt(insertionIndex - 1);
                insertionIndex--;
            }

            var hasMoreBlocksToMerge = true;
            // Repeats because a grown block can reach several following blocks. Each one whose
            // start is at or before the current exclusive end is absorbed and removed, which
            // leaves insertionIndex on the next candidate.
            while (hasMoreBlocksToMerge) {
                var nextBlock = insertionIndex < representedBlocksForLocator.Count && insertionIndex >= 0
                    ? representedBlocksForLocator[insertionIndex]
                    : null;
                if (nextBlock != null &&
                    nextBlock.Address <= memoryBlock.Address + memoryBlock.Length &&
                    NocBlockHasSameWidthCondition(nextBlock, memoryBlock)) {
                    int length = Math.Max(
                        nextBlock.Address - memoryBlock.Address + nextBlock.Length,
                        memoryBlock.Length);
                    int width = Math.Min(nextBlock.Width, memoryBlock.Width);
                    var mergedBlock = new PhysicalMemoryBlock(
                        memoryBlock.Locator,
                        memoryBlock.Address,
                        length,
                        width);
                    int offset = nextBlock.Address - memoryBlock.Address;
                    if (nextBlock.Cells.Any() || memoryBlock.Cells.Any())
                    {
                        mergedBlock.InitializeDataBuffer();

                        // Adding the next block to merged block
                        for (int i = offset; i < offset + nextBlock.Cells.Count; i++) {
                            var sourceCell = nextBlock.Cells[i - offset];
                            var destinationCell = mergedBlock.Cells[i];
                            MergeCells(destinationCell, sourceCell);
                        }

                        // Adding the current block to merged block
                        for (int i = 0; i < memoryBlock.Cells.Count; i++) {
                            var sourceCell = memoryBlock.Cells[i];
                            var destinationCell = mergedBlock.Cells[i];
                            MergeCells(destinationCell, sourceCell);
                        }
                    }
                    memoryBlock = mergedBlock;
                    representedBlocksForLocator.RemoveAt(insertionIndex);
                }
                else {
                    hasMoreBlocksToMerge = false;
                }
            }

            representedBlocksForLocator.Insert(
                insertionIndex,
                memoryBlock);
        }

        /// <summary>
        /// Only bits set in source.Valid change: they are cleared in the destination and then
        /// filled from the source. Example: destination Value 0b1111 Valid 0b1111 and source Value
        /// 0b0001 Valid 0b0011 give Value 0b1101 and Valid 0b1111.
        /// </summary>
        private static void MergeCells(
            PhysicalMemoryCell destination,
            PhysicalMemoryCell source)
        {
            destination.Value &= (byte)~source.Valid;
            destination.Value |= (byte)(source.Value & source.Valid);
            destination.Valid |= source.Valid;
        }

        /// <summary>
        /// Merging is allowed for any non-NoC locator; for NoC the widths must match unless neither
        /// of them is 4. The kind is read from block1 only, which is enough because both blocks
        /// come from the same locator list.
        /// </summary>
        private static bool NocBlockHasSameWidthCondition(
            PhysicalMemoryBlock block1,
            PhysicalMemoryBlock block2)
        {
            return block1.Locator.Kind != LocatorType.NoC ||
                block1.Width == block2.Width ||
                block1.Width != 4 &&
                block2.Width != 4;
        }

        public void AddBlock(Locator locator, int address, int length, int width) {
            ArgumentNullException.ThrowIfNull(locator, nameof(locator));
            AddBlock(
                new PhysicalMemoryBlock(locator, address, length, width));
        }

        /// <summary>
        /// Does nothing when the variable has no value, when the definition yields no locator, or
        /// when no single block covers the whole physical length; floating-point primitives throw.
        /// A scalar is handled as one element by using dimensions {1}.
        /// </summary>
        internal void DistributeLogicalValue(IInternalVariable variable, bool activate) {
            var definition = variable.Definition;
            if (!variable.HasAnyValue()) {
                return; // No value needs to be distributed
            }
            if (definition.Primitive.IsFloatingPoint()) {
                throw new NotSupportedException("Floating point values are not yet supported");
            }
            Locator locator = definition.GetLocator(null, activate);
            if (locator == null) {
                return; // Memory is not available
            }
            var memoryBlock = GetMemoryBlock(locator,
                definition.Address, definition.GetPhysicalLength());
            if (memoryBlock == null) {
                return; // Memory is not available
            }
            var dimensions = variable.Dimensions.Length == 0
                 ? new int[] { 1 }
                 : variable.Dimensions;
            Distribute(variable,
                memoryBlock,
                dimensions,
                0,
                new int[dimensions.Length],
                0);
        }


        /// <summary>
        /// Visits every index combination depth-first, with the last rank varying fastest, and
        /// returns the running flat index. For dimensions {2, 3} the tuples (0,0) through (1,2) get
        /// flat indexes 0 to 5. The index advances even for elements without a value, so later
        /// elements still land at their own addresses.
        /// </summary>
        private static int Distribute(IInternalVariable variable,
            PhysicalMemoryBlock memoryBlock,
            IList<int> dimensions,
            int currentRank,
            int[] indexes,
            int index)
        {
            for (int i = 0; i < dimensions[currentRank]; i++) {
                indexes[currentRank] = i;
                if (currentRank + 1 < dimensions.Count) {
                    index = Distribute(variable, memoryBlock,
                        dimensions, currentRank + 1,
                        indexes, index);
                }
                else {
                    if (variable.HasValue(indexes)) {
                        var definition = variable.Definition;
                        double primValue = variable.ToPrimValue(indexes);
                        uint rawValue =
                            definition.Primitive.ToRawValue(primValue);
                        // Element stride in bytes, taken from the last Distances entry in bits;
                        // scalars use 0, so the index has no effect on their address.
                        int addressOffset =
                            definition.Dimensions.Length > 0 ?
                            definition.Distances.Last() / 8 : 0;
                        FillCell(definition, memoryBlock,
                            addressOffset, rawValue, index);
                    }
                    index++;
                }
            }
            return index;
        }

        internal static void FillCell(
            IVariableDefinition definition,
            PhysicalMemoryBlock memoryBlock,
            int addressOffset,
            uint rawValue,
            int index)
        {
            // The byte address is the definition address plus the stride times the flat index. An
            // address before the block start throws.
            int address = definition.Address + addressOffset * index;
            int offset = address - memoryBlock.Address;
            if (offset < 0) {
                throw new ArgumentException(
                    "Cannot set memoryblock index. Incorrect address setup.");
            }
            // Width in bytes comes from the last extent in bits, or from Extent for a scalar.
            int width =
                definition.Extents.Length > 0 ?
                definition.Extents.Last() / 8
                : definition.Extent / 8;
            uint mask =
                definition.Primitive.GetMask(definition.Wo);
            uint bitMask = 1;
            // Spreads rawValue across the bytes under the mask: each set mask bit, scanned from
            // the low byte upward and the low bit upward, receives the next rawValue bit. Example:
            // mask 0x0FF0 over 2 bytes gives byte masks 0xF0 and 0x0F, so rawValue bits 0-3 go to
            // bits 4-7 of byte 0, and bits 4-7 go to bits 0-3 of byte 1.
            for (int i = 0; i < width; i++) {
                int shiftLeft = 8 * i;
                byte byteMask =
                    (byte)((0xFF << shiftLeft & (int)mask) >> shiftLeft);
                byte masked = 0;
                for (byte j = 1; j != 0; j <<= 1) {
                    if ((byteMask & j) > 0) {
                        if ((rawValue & bitMask) > 0) {
                            masked |= j;
                        }
                        bitMask <<= 1;
                    }
                }

                PhysicalMemoryCell cell;
                // Big-endian storage puts byte 0, which holds the lowest mask bits, at the highest
                // address of the element.
                if (definition.Storage.Orientation ==
                    Endian.Big)
                {
                    cell = memoryBlock.Cells[offset + width - 1 - i];
                }
                else {
                    cell = memoryBlock.Cells[offset + i];
                }
                // Bits in the mask are cleared before the new bits are ORed in, so the new value
                // replaces the old one.
                cell.Value &= (byte)~byteMask;
                cell.Value |= masked;
                // Only bits under the mask are marked valid, so neighbouring fields packed into
                // the same byte keep their own state.
                cell.Valid |= byteMask;
            }
        }

        /// <summary>
        /// Reads values back from memory, looking up the locator with activate false. Unlike
        /// distribution it runs even when the variable holds no value yet. A missing locator or
        /// covering block leaves the variable untouched.
        /// </summary>
        internal void CombineLogicalValue(IInternalVariable variable) {
            var definition = variable.Definition;
            if (definition.Primitive.IsFloatingPoint()) {
                throw new NotSupportedException("Floating point values are not yet supported");
            }
            Locator locator = definition.GetLocator(null, false);
            if (locator == null) {
                return; // Memory is not available
            }
            var memoryBlock = GetMemoryBlock(locator,
                definition.Address, definition.GetPhysicalLength());
            if (memoryBlock == null) {
                return; // Memory is not available
            }
            var dimensions =
                variable.Dimensions.Length == 0
                ? new[] { 1 }
                : variable.Dimensions;
            Combine(variable,
                memoryBlock,
                dimensions,
                0,
                new int[dimensions.Length],
                0);
        }

        private static int Combine(IInternalVariable variable,
            PhysicalMemoryBlock memoryBlock,
            int[] dimensions,
            int currentRank,
            int[] indexes,
            int index)
        {
            for (int i = 0; i < dimensions[currentRank]; i++) {
                indexes[currentRank] = i;
                if (currentRank + 1 < dimensions.Length) {
                    index = Combine(variable, memoryBlock,
                        dimensions, currentRank + 1,
                        indexes, index);
                }
                else {
                    var primValue = GetPrimValue(
                        variable.Definition, memoryBlock, index);
                    // isIncomp is true unless the variable carries the CoreDumpData flag.
                    var isIncomp = !variable.VariableTypes.HasFlag(
                        VariableTypes.CoreDumpData);
                    // Elements with any invalid masked bit are skipped and keep their existing
                    // value.
                    if (primValue.HasValue) {
                        variable.SetPrimValue(primValue.Value,
                            isIncomp,
                            indexes);
                    }
                    index++;
                }
            }
            return index;
        }

        /// <summary>
        /// Inverse of FillCell: it collects the masked bits in the same order into rawValue and
        /// converts the result with the primitive. The first masked bit whose Valid bit is clear
        /// stops both loops and makes the result null.
        /// </summary>
        private static double? GetPrimValue(
            IVariableDefinition definition,
            PhysicalMemoryBlock memoryBlock,
            int index)
        {
            uint mask = definition.Primitive.GetMask(definition.Wo);
            int width = definition.Extents.Length > 0 ?
                definition.Extents.Last() / 8 :
                definition.Extent / 8;
            bool invalid = false;
            uint bitMask = 1;
            uint rawValue = 0;
            for (int i = 0; i < width; i++) {
                PhysicalMemoryCell cell =
                    GetCurrentByte(memoryBlock, definition, width, i, index);

                int shiftLeft = 8 * i;
                byte byteMask = (byte)((0xFF << shiftLeft & mask) >> shiftLeft);
                for (byte j = 1; j != 0; j <<= 1) {
                    if ((byteMask & j) > 0) {
                        // Bit belongs to primitive and should used creating value
                        if ((cell.Value & j) > 0) {
                            // Primitive bit is set
                            rawValue |= bitMask;
                        }
                        if ((cell.Valid & j) == 0) {
                            // But bit primitive value is not valid in memory
                            invalid = true;
                            break;
                        }
                        bitMask <<= 1;
                    }
                }
                if (invalid) {
                    break;
                }
            }
            if (!invalid) {
                return definition.Primitive.ToPrimValue(rawValue);
            }
            return null;
        }

        /// <summary>
        /// Uses the same stride and byte-order addressing as FillCell, so a value written there is
        /// read back from the same bytes.
        /// </summary>
        private static PhysicalMemoryCell GetCurrentByte(
            PhysicalMemoryBlock memoryBlock,
            IVariableDefinition definition,
            int width,
            int byteNumber,
            int index)
        {
            int addressOffset = definition.Dimensions.Length > 0 ?
                definition.Distances.Last() / 8 : 0;
            int address = definition.Address + addressOffset * index;
            PhysicalMemoryCell cell;
            if (definition.Storage.Orientation == Endian.Big) {
                cell = memoryBlock.Cells[address - memoryBlock.Address + width - 1 - byteNumber];
            }
            else {
                cell = memoryBlock.Cells[address - memoryBlock.Address + byteNumber];
            }
            return cell;
        }

        /// <summary>
        /// Gets the memory block that matches locator and address, which covers length requirement.
        /// </summary>
        /// <remarks>
        /// Null is returned if no block matches location of address and length
        /// </remarks>
        public PhysicalMemoryBlock GetMemoryBlock(Locator locator, int address, int length) {

            if (!blocks.TryGetValue(locator, out var memoryBlocks)) {
                return null;
            }

            // Probes with a one-byte block at the address. When no block matches exactly, the
            // complement minus one selects the block just before the insertion point, which is the
            // only candidate checked.
            var index = memoryBlocks.BinarySearch(new PhysicalMemoryBlock(locator, address, 1, 1));
            var actualIndex = index >= 0
                ? index
                : (~(index) - 1);
            if (actualIndex >= memoryBlocks.Count || actualIndex < 0) {
                return null;
            }
            var memory = memoryBlocks[actualIndex];


            // Return if memory is fully allocated
            if (address >= memory.Address && address + length <= memory.Address + memory.Length) {
                return memory;
            }
            return null;
        }

        /// <summary>
        /// Yields blocks ordered by locator, then by their position within each locator's list.
        /// </summary>
        public IEnumerator<PhysicalMemoryBlock> GetEnumerator() {
            return blocks.SelectMany(block => block.Value).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
