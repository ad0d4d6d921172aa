/*
 * Stores the latest values of variables, as one flat double? array per definition Id together with
 * the dimensions it was laid out for. IndexesCalculator.CalculateIndex turns a multi-dimensional
 * position into a flat offset. An indexer shares its parent's Id, so its reads and writes go into
 * the parent's array, using the parent's dimensions and prefixing the indexer's own indexes. A
 * null slot means no value, and removal only clears a slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class VariableValueStorageCollection : IVariableValueStorageCollection, IEnumerable<KeyValuePair<int, double?[]>>, IEnumerable<KeyValuePair<int, ValuesInfo>>
    {
        /// <summary>
        /// This is used to avoid doing refresh, when we know that ecu has the same setup as we read last time.
        /// </summary>
        public uint Fingerprint { get; }

        private readonly Dictionary<int, StorageItem> storageValues = new Dictionary<int, StorageItem>();

        public VariableValueStorageCollection()
        { }

        public VariableValueStorageCollection(uint fingerprint)
        {
            Fingerprint = fingerprint;
        }

        public void SetStorageValue(IVariableDefinition definition, double? value, int[] dimensions, int[] indexes)
        {
            if (definition is VariableDefinitionIndexer indexer)
            {
                dimensions = indexer.Parent.Dimensions;
                // Caller indexes are appended only when the indexer is partial, since a full-rank
                // indexer already names one element. For example, indexer [2] on parent [3,4] plus
                // [1] gives [2,1].
                indexes = indexer.Parent.Dimensions.Length != indexer.Indexes.Length ? indexer.Indexes.Concat(indexes).ToArray() : indexer.Indexes;
            }
            // A missing entry is created with one null slot per element, so [3,4] gives 12. An
            // existing entry keeps its own dimensions, while the index below is computed from the
            // ones passed in.
            if (!storageValues.TryGetValue(definition.Id, out var storageItem))
            {
                storageItem = new StorageItem(new double?[GetValueCount(dimensions)], dimensions);
                storageValues.Add(definition.Id, storageItem);
            }

            int index = IndexesCalculator.CalculateIndex(indexes, dimensions);
            storageItem.Values[index] = value;
        }

        public void SetStorageValues(int id, double?[] values, int[] dimensions)
        {
            int valuesCount = GetValueCount(dimensions);
            // Fewer values than the dimensions need are rejected, and more are kept. The stored
            // array is a copy made by ToArray.
            if (values.Length < valuesCount)
            {
                throw new ArgumentException($"Values length: {values.Length} must not be less than dimensions: {dimensions.Length}", nameof(values));
            }
            storageValues[id] = new StorageItem(values.ToArray(), dimensions);
        }

        /// <summary>
        /// Holds a single 0, appended as the index of one missing trailing dimension.
        /// </summary>
        private static readonly int[] concatParam = new int[1]; // array containing entry for missing dimension
        public void SetStorageValues(IVariableDefinition definition, double?[] values, int[] dimensions)
        {
            //indexed variable only sets given values, not the complete lookup.
            if (definition is VariableDefinitionIndexer indexer)
            {
                dimensions = indexer.Parent.Dimensions;
                int[] indexes = indexer.Indexes;
                // Builds a fresh full-size array, so the entry is replaced. Slots outside the
                // given values become null, including values stored earlier for other parts of the
                // same Id.
                var updatedValues = new double?[GetValueCount(dimensions)];
                if (indexer.Parent.Dimensions.Length != indexer.Indexes.Length)
                {
                    //complete with 0-index;
                    indexes = indexes.Concat(concatParam).ToArray();
                }
                var storageIndex = IndexesCalculator.CalculateIndex(indexes, dimensions);
                // Values are copied in order from the indexer's first element. For example, for
                // parent [3,4] and indexer [2], four values fill the slots from [2,0] onward.
                Array.Copy(values, 0, updatedValues, storageIndex, values.Length);
                storageValues[definition.Id] = new StorageItem(updatedValues, dimensions);
            }
            else
            {
                // Any other definition stores a copy of the values as its whole entry.
                storageValues[definition.Id] = new StorageItem(values.ToArray(), dimensions);
            };
        }

        private static int GetValueCount(IEnumerable<int> dimensions)
        {
            // An empty dimension list gives 1, a single slot for a scalar.
            return dimensions.Aggregate(1, (x, y) => x * y);
        }

        public bool TryGetStorageValue(IVariableDefinition definition, out double? value, int[] indexes)
        {
            // Returns false both when nothing is stored for the Id and when the slot holds null.
            value = GetValue(definition, indexes);
            return value.HasValue;
        }

        public bool TryGetStorageValues(IVariableDefinition definition, out double?[] values)
        {
            if (!storageValues.TryGetValue(definition.Id, out var storageItem))
            {
                values = null;
                return false;
            }

            if (definition is VariableDefinitionIndexer indexer )
            {
                // A full-rank indexer yields one value. A partial one copies TotalCount values
                // from its first element, so [2] on [3,4] copies 4.
                if (indexer.Parent.Dimensions.Length == indexer.Indexes.Length)
                {
                    values = new[] { GetValue(definition, Array.Empty<int>()) };
                }
                else
                {
                    int index = IndexesCalculator.CalculateIndex(indexer.Indexes.Concat(concatParam).ToArray(), indexer.Parent.Dimensions);
                    values = new double?[indexer.TotalCount];
                    Array.Copy(storageItem.Values, index, values, destinationIndex: 0, indexer.TotalCount);
                }
            }
            else
            {
                // The stored array itself is returned, so writing into it changes the stored
                // values.
                values = storageItem.Values;
            };
            return true;
        }

        public bool TryGetStorageValues(int id, out double?[] values)
        {
            if (!storageValues.TryGetValue(id, out var storageItem))
            {
                values = null;
                return false;
            }

            values = storageItem.Values;
            return true;
        }

        public void Remove(IVariableDefinition definition, int[] indexes)
        {
            int id = definition.Id;
            if (definition is VariableDefinitionIndexer indexer)
            {
                // Caller indexes follow the indexer's own, and the stored entry's dimensions
                // decide the offset.
                indexes = indexer.Indexes.Concat(indexes).ToArray();
            }
            if (!storageValues.TryGetValue(id, out var storageItem))
            {
                return;
            }

            int index = IndexesCalculator.CalculateIndex(indexes, storageItem.Dimensions);
            storageItem.Values[index] = null;
        }

        /// <summary>
        /// Takes a flat offset into the stored array rather than dimensional indexes, and does
        /// nothing for an unknown Id.
        /// </summary>
        public void RemoveAtIndex(int id, int index)
        {
            if (!storageValues.TryGetValue(id, out var storageItem)) return;
            storageItem.Values[index] = null;
        }

        public double? GetValue(IVariableDefinition definition, int[] indexes)
        {
            if (definition is VariableDefinitionIndexer indexer)
            {
                indexes = indexer.Indexes.Concat(indexes).ToArray();
            }
            if (!storageValues.TryGetValue(definition.Id, out var storageItem))
            {
                return null;
            }
            int index = IndexesCalculator.CalculateIndex(indexes, storageItem.Dimensions);

            return storageItem.Values[index];
        }

        IEnumerator<KeyValuePair<int, ValuesInfo>> IEnumerable<KeyValuePair<int, ValuesInfo>>.GetEnumerator()
        {
            return storageValues.Select(s => new KeyValuePair<int, ValuesInfo>(s.Key, new ValuesInfo(s.Value.Values, s.Value.Dimensions))).GetEnumerator();
        }

        public IEnumerator<KeyValuePair<int, double?[]>> GetEnumerator()
        {

            return storageValues.Select(s => new KeyValuePair<int, double?[]>(s.Key, s.Value.Values)).GetEnumerator();
        }

        /// <summary>
        /// Yields the raw dictionary entries with their StorageItem values, unlike the two typed
        /// enumerators.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return storageValues.GetEnumerator();
        }

        private class StorageItem
        {
            public StorageItem(double?[] values, int[] dimensions)
            {
                Dimensions = dimensions;
                Values = values;
            }

            public double?[] Values { get; }
            public int[] Dimensions { get; }
        }
    }

    /// <summary>
    /// Pairs one entry's values and dimensions for enumeration, referring to the stored arrays
    /// rather than copies.
    /// </summary>
    internal readonly struct ValuesInfo
    {
        internal ValuesInfo(double?[] values, int[] dimensions)
        {
            Values = values;
            Dimensions = dimensions;
        }

        public double?[] Values { get; }
        public int[] Dimensions { get; }
    }
}
