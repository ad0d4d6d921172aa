using Syrora.MpHal.HearingInstrumentCore.Extensions;

namespace Syrora.MpHal.MetaxRuntimeModel.Util;

public static class VariableClearExtensions
{
    /// <summary>
    /// A run of consecutive addresses whose values equal the compare container. Its ClearValues are
    /// the slots to null.
    /// </summary>
    private class ClearSequence
    {
        public int StartAddress;
        public int EndAddress;
        public ClearGroup ParentGroup;
        public List<ValueInfo> ClearValues = new();
    }

    /// <summary>
    /// A contiguous span of addresses holding data, made up of runs of equal values.
    /// </summary>
    private class ClearGroup
    {
        public int startAddress;
        public int endAddress;
        public List<ClearSequence> clearSequences = new();
    }

    /// <summary>
    /// Clears all variables in the enumerable from the destination memory map container.
    /// </summary>
    /// <param name="variables">An enumerable of variables to be cleared.</param>
    /// <param name="destination">The destination memory map container from which the variables will be cleared.</param>
    public static void ClearFrom(this IEnumerable<IVariable> variables, IMemoryMapContainer destination)
    {
        ArgumentNullException.ThrowIfNull(destination);

        switch (destination)
        {
            case IInternalMemoryMapContainer internalContainer:
                var collection = internalContainer.StorageCollection;
                // Internal containers are cleared through their storage collection, so every
                // variable must be an IInternalVariable or the Cast throws.
                variables.Cast<IInternalVariable>().ForEach(variable => variable.ClearFrom(collection));
                break;

            default:
                variables.ForEach(variable => variable.ClearFrom(destination));
                break;
        }
    }

    private static void ClearFrom(this IVariable variable, IMemoryMapContainer destination)
    {
        IVariable variableInDestination = destination.SelectVariable(variable.Path);
        variableInDestination.Clear();
    }

    private static void ClearFrom(this IInternalVariable variable,
        IVariableValueStorageCollection destination)
    {
        ArgumentNullException.ThrowIfNull(destination);

        // Makes a new Variable over the destination storage using the source definition, so the
        // variable does not need to exist there already.
        Variable variableInDestination = new(variable.Definition, destination);
        variableInDestination.Clear();
    }

    /// <summary>
    /// Clears the matching values of the variables in the source collection based on the comparison with another
    /// memory map container.
    /// </summary>
    /// <param name="variables">The source collection of variables.</param>
    /// <param name="compareContainer">The memory map container to compare against.</param>
    public static IVariable[] ClearMatchingVariableValues(this IEnumerable<IVariable> variables,
        IMemoryMapContainer compareContainer, int threshold = 0)
    {
        switch (compareContainer)
        {
            case IInternalMemoryMapContainer compareInternalMemorymap:
                List<IInternalVariable> contentVariable = new();
                foreach (var variable in variables)
                {
                    if (!variable.HasAnyValue())
                        continue;
                    switch (variable)
                    {
                        case IInternalVariable internalVariable:
                            // With a threshold, content variables are held back and processed
                            // together, so runs can extend across variable boundaries by address.
                            if (threshold > 0 && internalVariable.VariableTypes.HasFlag(VariableTypes.Content))
                            {
                                contentVariable.Add(internalVariable);
                            }
                            else
                            {
                                ClearMatchingValues(internalVariable, compareInternalMemorymap, threshold);
                                break;
                            }

                            break;
                        default:
                            ClearMatchingValues(variable, compareContainer, threshold);
                            break;
                    }
                }

                // Runs after the loop, because grouping needs all content variables at once.
                contentVariable.ClearMatchingContentVariableValues(compareInternalMemorymap, threshold);
                break;

            default:
                foreach (var variable in variables)
                {
                    if (!variable.HasAnyValue())
                        continue;
                    ClearMatchingValues(variable, compareContainer, threshold);
                }

                break;
        }

        // Only variables that still hold a value are returned; fully cleared ones are left out.
        return variables.Where(variable => variable.HasAnyValue()).ToArray();
    }

    private static void ClearMatchingContentVariableValues(this IEnumerable<IInternalVariable> variables,
        IInternalMemoryMapContainer compareContainer, int threshold = 0)
    {
        // Variables defined across ranges
        var variablesByRange =
            variables.GroupBy(v => v.Definition.GetLocator());

        foreach (var range in variablesByRange)
        {
            // A null locator means no address layout, so each variable is compared on its own. The
            // continue moves on to the next range in the grouping.
            if (range.Key == null)
            {
                foreach (var v in range)
                {
                    v.ClearMatchingValues(compareContainer, threshold);
                }

                continue;
            }

            List<ClearGroup> groups = new();
            ClearGroup group = null;
            ClearSequence sequence = null;
            // Sorting by address lets groups and runs be built in one pass.
            foreach (var variable in
                     range.OrderBy(v => v.Definition.Address)
                    )
            {
                int startAddress = variable.Definition.Address;
                int valueWidth =
                    variable.Definition.GetPhysicalWidth();
                int valueLength = variable.Definition.Dimensions
                    .Aggregate(1, (x, y) => x * y);

                if (!variable.StorageCollection.TryGetStorageValues(variable.Definition,
                        out var storageValues))
                {
                    // The variable has no values in the storage collection
                    // Here we have to allocate memory for the empty variable so the comparison can be done
                    // correctly in the loop below
                    storageValues = new double?[valueLength];
                }

                if (!compareContainer.StorageCollection.TryGetStorageValues(variable.Definition,
                        out var compareToStorageValues))
                {
                    // Here we have to allocate memory for the empty variable so the comparison can be done
                    // correctly in the loop below
                    compareToStorageValues = new double?[valueLength];
                }

                // A gap in addresses ends both the group and the run. When group is null the
                // lifted comparison is false and nothing resets.
                if (startAddress > group?.endAddress + 1)
                {
                    // Discontinuity in memory address found
                    // Start new group
                    group = null;
                    sequence = null;
                }

                for (var i = 0; i < valueLength; i++)
                {
                    // A slot with no value breaks contiguity, so it ends both the group and the
                    // run.
                    if (storageValues[i] == null)
                    {
                        // Don't clear if variable (value[i]) doesn't have data in container
                        group = null;
                        sequence = null;
                        continue;
                    }

                    int valueStartAddress = startAddress + (i * valueWidth);
                    if (group == null)
                    {
                        // Start new group
                        group = new ClearGroup
                        {
                            startAddress = startAddress + (i * valueWidth)
                        };
                        groups.Add(group);
                    }

                    // The group end grows with each slot that has data; the filter below uses it
                    // to spot runs at the edges.
                    group.endAddress = valueStartAddress + valueWidth - 1;

                    if (!storageValues[i].Equals(compareToStorageValues[i]))
                    {
                        // Discontinuity in equality found
                        // Start new sequence
                        sequence = null;
                    }
                    else
                    {
                        if (sequence == null)
                        {
                            // Start new sequence
                            sequence = new ClearSequence { StartAddress = valueStartAddress, ParentGroup = group };
                            group.clearSequences.Add(sequence);
                        }

                        sequence.EndAddress = valueStartAddress + valueWidth - 1;

                        var info = new ValueInfo { ValueIndex = i, StorageValues = storageValues };
                        sequence.ClearValues.Add(info);
                    }
                }
            }

            // Runs that touch the start or end of their group are always cleared. Inner runs are
            // cleared only if their byte length is over threshold. Example: threshold 2 with width
            // 1 keeps an inner run of 2 equal slots.
            var cleanValues = groups.SelectMany(group => group.clearSequences)
                .Where(sequnce =>
                    sequnce.StartAddress == sequnce.ParentGroup.startAddress ||
                    sequnce.EndAddress == sequnce.ParentGroup.endAddress ||
                    (sequnce.EndAddress - sequnce.StartAddress + 1) > threshold)
                .SelectMany(sequnce => sequnce.ClearValues);

            foreach (var info in cleanValues)
            {
                // uses the storage values to clear the value to avoid raising the RuntimeValueChanged event all the time
                info.StorageValues[info.ValueIndex] = null;
            }
        }
    }

    /// <summary>
    /// A reference to a storage array and an index in it, so the slot can be set to null later.
    /// </summary>
    private struct ValueInfo
    {
        public double?[] StorageValues;
        public int ValueIndex;
    }

    private static void ClearMatchingValues(this IInternalVariable variable, IInternalMemoryMapContainer container,
        int threshold)
    {
        if (!container.StorageCollection.TryGetStorageValues(variable.Definition.Id,
                out var compareValues))
        {
            return;
        }

        if (!variable.StorageCollection.TryGetStorageValues(variable.Definition.Id,
                out var values))
        {
            return;
        }

        // Indexes past the end of compareValues would throw; the two arrays are assumed to have
        // the same length.
        var changedValuesIndexes = values.Select((_, index) => index)
            .Where(index => !values[index].Equals(compareValues[index])).ToList();

        bool isControlElelement = variable.VariableTypes.HasFlag(VariableTypes.ControlElement);
        // Control elements always use threshold 0, so every unchanged value is cleared.
        ClearUnchangedSegmentsOverThreshold(changedValuesIndexes, values.Length, isControlElelement ? 0 : threshold,
            index =>
            {
                values[index] = null;
            });
    }

    private static void ClearMatchingValues(this IVariable variable, IMemoryMapContainer compareContainer,
        int threshold)
    {
        var compareVariable = compareContainer.SelectVariable(variable.Path);
        if (!compareVariable.HasAnyValue())
        {
            return;
        }

        bool isControlElelement = variable.VariableTypes.HasFlag(VariableTypes.ControlElement);

        switch (variable.Dimensions.Length)
        {
            case 0:
                // A scalar is cleared only when its value equals the compare value exactly.
                if (variable.ToPrimValue().Equals(compareVariable.ToPrimValue()))
                {
                    variable.Clear();
                }

                break;
            case 1:
                {
                    var rows = variable.Dimensions[0];
                    var changedValuesIndexes = variable.CollectChangedValueIndexes(compareVariable, rows);
                    ClearUnchangedSegmentsOverThreshold(changedValuesIndexes, rows,
                        isControlElelement ? 0 : threshold,
                        index => variable.Clear(index)
                    );
                    break;
                }
            case 2:
                {
                    var rows = variable.Dimensions[0];
                    var columns = variable.Dimensions[1];
                    var changedValuesIndexes = variable.CollectChangedValueIndexes(compareVariable, rows, columns);
                    // convert single array indexes to two dimensional indexes of array
                    ClearUnchangedSegmentsOverThreshold(changedValuesIndexes, rows * columns,
                        isControlElelement ? 0 : threshold,
                        index => variable.Clear(index / columns, index % columns)
                    );
                    break;
                }
            default:
                throw new ArgumentOutOfRangeException(nameof(variable),
                    "The Dimension rank is not recognized for variable {0}.", variable.Path);
        }
    }

    /// <summary>
    /// Collects the indexes of values that have changed between the given variable and a comparison variable.
    /// </summary>
    /// <param name="variable">The variable to compare.</param>
    /// <param name="compareVariable">The variable to compare against.</param>
    /// <param name="rows">The number of rows in the 2D matrix.</param>
    /// <param name="columns">The number of columns in the 2D matrix.</param>
    /// <returns>A list of indexes representing the changed values between the two variables.</returns>
    private static List<int> CollectChangedValueIndexes(this IVariable variable,
        IVariable compareVariable, int rows, int columns)
    {
        var changedValuesIndexes = new List<int>();

        for (int row = 0; row < rows; row++)
        {
            for (int col = 0; col < columns; col++)
            {
                if (!variable.HasValue(row, col))
                    continue;

                // A value missing from the compare variable counts as changed, so it is kept.
                if (compareVariable.HasValue(row, col) &&
                    variable.ToPrimValue(row, col).Equals(compareVariable.ToPrimValue(row, col)))
                {
                    continue;
                }

                changedValuesIndexes.Add(row * columns + col);
            }
        }

        return changedValuesIndexes;
    }

    /// <summary>
    /// Compare two variables and collect the indexes of values that have changed.
    /// </summary>
    /// <param name="variable">The variable to compare.</param>
    /// <param name="compareVariable">The other variable to compare.</param>
    /// <param name="noOfIndexes">The number of indexes to compare.</param>
    /// <returns>A list of integers representing the indexes of the changed values.</returns>
    private static List<int> CollectChangedValueIndexes(this IVariable variable, IVariable compareVariable,
        int noOfIndexes)
    {
        var changedValuesIndexes = new List<int>();

        for (int index = 0; index < noOfIndexes; index++)
        {
            if (!variable.HasValue(index))
                continue;

            if (compareVariable.HasValue(index) &&
                variable.ToPrimValue(index).Equals(compareVariable.ToPrimValue(index)))
            {
                continue;
            }

            changedValuesIndexes.Add(index);
        }

        return changedValuesIndexes;
    }

    /// <summary>
    /// Clears unchanged segments of values that are above a threshold.
    /// </summary>
    /// <param name="changedValuesIndexes">The list of changed values indexes.</param>
    /// <param name="arrayIndexesCount">The number of array indexes.</param>
    /// <param name="threshold">
    /// The threshold value. Segments with unchanged values that are smaller than threshold or equal will not be cleared.
    /// </param>
    /// <param name="clearValueAction">The action to clear the unchanged values.</param>
    private static void ClearUnchangedSegmentsOverThreshold(IList<int> changedValuesIndexes, int arrayIndexesCount,
        int threshold, Action<int> clearValueAction)
    {
        // With at most one changed index, or threshold 0, every unchanged index is cleared.
        // Contains makes this O(n*m).
        if (changedValuesIndexes.Count <= 1 || threshold == 0)
        {
            for (var index = 0; index < arrayIndexesCount; index++)
            {
                if (!changedValuesIndexes.Contains(index))
                {
                    clearValueAction(index);
                }
            }

            return;
        }

        // Add values from index 0 - first value that changed, no matter the threshold
        for (var index = 0; index < changedValuesIndexes[0]; index++)
        {
            clearValueAction(index);
        }

        // Add values that are over threshold and unchanged
        for (var j = 0; j < changedValuesIndexes.Count - 1; j++)
        {
            var index = changedValuesIndexes[j];
            var nextChangedValueIndex = changedValuesIndexes[j + 1];

            // Example: changed indexes 2 and 5 with threshold 2 leave a gap of 2, which is kept.
            // With threshold 1 they would be cleared.
            if (nextChangedValueIndex - index - 1 <= threshold)
                continue;

            // Add clean values from index + 1 to next changed value
            for (var k = index + 1; k < nextChangedValueIndex; k++)
            {
                clearValueAction(k);
            }
        }

        // Add values from last changed value + 1 - arrayIndexes.Count, no matter the threshold
        for (var index = changedValuesIndexes.Last() + 1; index < arrayIndexesCount; index++)
        {
            clearValueAction(index);
        }
    }
}
