/*
 * Handles two-dimensional int parameters stored as jagged int[][] arrays. The row count is the
 * first entry of the definition's Dimensions and the column count is the last, so a single entry
 * means a square matrix. Each cell is encoded in BitSize bits by an IntConverter built from
 * MinValue cast to int. WriteValue and ReadValue both use row-major order, which makes them
 * symmetric for a given definition. ValidateValue reports a missing value, a wrong shape or the
 * first cell out of range, checked in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal class MatrixIntPropertyManager : PropertyManager<int[][]>
    {
        public override Type PropertyType { get; } = typeof(int[][]);

        public override KindType Kind { get; } = KindType.Int;

        public override FormatType Format { get; } = FormatType.Matrix;

        /// <summary>
        /// Returns the stored int[][] paired with the key's PropertyName. It throws
        /// ArgumentException for an empty key and ArgumentOutOfRangeException when the scope lacks
        /// an int[][] under that key.
        /// </summary>
        public override KeyValuePair<string, object> GetProperty(IParameterScope scope, ParameterKey key)
        {
            ArgumentNullException.ThrowIfNull(scope);
            if (key.Equals(ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            if (!TryGetValue(scope, key, out var value))
            {
                throw new ArgumentOutOfRangeException(nameof(key));
            }

            return new KeyValuePair<string, object>(key.PropertyName, value);
        }

        public override void WriteValue(Serialization.IBitWriter writer, IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition)
        {
            ArgumentNullException.ThrowIfNull(writer);
            ArgumentNullException.ThrowIfNull(scope);
            if (key.Equals(ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            ArgumentNullException.ThrowIfNull(propertyDefinition);

            if (!TryGetValue(scope, key, out int[][] value))
            {
                throw new ArgumentOutOfRangeException(nameof(key));
            }

            // For Dimensions [3, 2] and BitSize 4, the loop writes value[0][0], value[0][1],
            // value[1][0], value[1][1], value[2][0] and value[2][1], 24 bits in all. Extra rows or
            // columns in the stored array are ignored here, and too few make the indexing throw.
            var converter = new IntConverter((int)propertyDefinition.MinValue);
            for (var i = 0; i < propertyDefinition.Dimensions.First(); i++)
            {
                for (var j = 0; j < propertyDefinition.Dimensions.Last(); j++)
                {
                    writer.WriteBits(converter.Convert(value[i][j]), propertyDefinition.BitSize);
                }
            }
        }

        public override void ReadValue(Serialization.IBitReader reader, IEditableParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition)
        {
            ArgumentNullException.ThrowIfNull(reader);
            ArgumentNullException.ThrowIfNull(scope);
            if (key.Equals(ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            ArgumentNullException.ThrowIfNull(propertyDefinition);

            // Builds a fresh array shaped by Dimensions and reads one BitSize field per cell, in
            // the same order that WriteValue writes them. It then adds the whole matrix to the
            // scope in one call, with no range check on the decoded cells.
            var value = new int[propertyDefinition.Dimensions.First()][];
            var converter = new IntConverter((int)propertyDefinition.MinValue);
            for (var i = 0; i < propertyDefinition.Dimensions.First(); i++)
            {
                var column = value[i] = new int[propertyDefinition.Dimensions.Last()];
                for (var j = 0; j < propertyDefinition.Dimensions.Last(); j++)
                {
                    var bitsAsLong = reader.ReadBitsAsLong(propertyDefinition.BitSize);
                    column[j] = converter.ConvertBack(bitsAsLong);
                }
            }

            scope.AddValue(key, value);
        }

        public override ValidationError? ValidateValue(IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition, ScopeType scopeType)
        {
            ArgumentNullException.ThrowIfNull(scope);
            ArgumentNullException.ThrowIfNull(propertyDefinition);

            if (!TryGetValue(scope, key, out int[][]? value))
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetMissingPropertyMessage());
            }

            // A wrong row count fails the shape check, and so does any row whose length differs
            // from the column count. For example, with Dimensions [2, 2], rows of lengths 2 and 3
            // return the dimensions error before any cell is range-checked.
            if (value.Length != propertyDefinition.Dimensions.First() || value.Any(r => r.Length != propertyDefinition.Dimensions.Last()))
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetDimensionsOutOfRange(propertyDefinition.Dimensions));
            }

            foreach (var item in value.SelectMany(v => v))
            {
                if (item < propertyDefinition.MinValue)
                {
                    return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetBelowMinValueMessage(propertyDefinition.MinValue));
                }

                if (item > propertyDefinition.MaxValue)
                {
                    return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetAboveMaxValueMessage(propertyDefinition.MaxValue));
                }
            }

            return null;
        }
    }
}
