/*
 * Handles two-dimensional double parameters stored as jagged double[][] arrays in a parameter
 * scope. The matrix shape comes from the definition's Dimensions: the first entry is the row count
 * and the last is the column count, so a Dimensions with one entry gives a square matrix.
 * WriteValue and ReadValue walk the cells row by row, and each cell takes BitSize bits through a
 * DoubleConverter built from Precision and MinValue. ValidateValue checks that the value is
 * present, has the exact shape and keeps every cell in range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal class MatrixDoublePropertyManager : PropertyManager<double[][]>
    {
        public override KindType Kind { get; }

        public override Type PropertyType { get; } = typeof(double[][]);

        public override FormatType Format { get; } = FormatType.Matrix;

        /// <summary>
        /// Returns the whole jagged array under the key's PropertyName. An empty key gives
        /// ArgumentException and a missing value gives ArgumentOutOfRangeException.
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

            if (!TryGetValue(scope, key, out double[][] value))
            {
                throw new ArgumentOutOfRangeException(nameof(key));
            }

            // Cells are written in row-major order. For example, Dimensions [2, 3] with BitSize 8
            // writes value[0][0], value[0][1], value[0][2] and then row 1, for 6 cells and 48
            // bits. The stored array must have at least that many rows and columns or the indexing
            // throws; ValidateValue checks the exact shape.
            var converter = new DoubleConverter(propertyDefinition.Precision, propertyDefinition.MinValue);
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

            // Rows are allocated from Dimensions and filled in the same row-major order that
            // WriteValue uses. The same definition must be used on both sides for the bits to land
            // in the right cells.
            var value = new double[propertyDefinition.Dimensions.First()][];
            var converter = new DoubleConverter(propertyDefinition.Precision, propertyDefinition.MinValue);
            for (var i = 0; i < propertyDefinition.Dimensions.First(); i++)
            {
                var column = value[i] = new double[propertyDefinition.Dimensions.Last()];
                for (var j = 0; j < propertyDefinition.Dimensions.Last(); j++)
                {
                    var bitsAsLong = reader.ReadBitsAsLong(propertyDefinition.BitSize);
                    column[j] = converter.ConvertBack(bitsAsLong);
                }
            }

            scope.AddValue(key, value);
        }

        /// <summary>
        /// The shape test runs first, so the range loop only ever sees a matrix of the expected
        /// size. Cells are then scanned in row-major order, and the first one outside
        /// MinValue..MaxValue decides the error. For each cell the below-minimum check is made
        /// before the above-maximum one.
        /// </summary>
        public override ValidationError? ValidateValue(IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition, ScopeType scopeType)
        {
            ArgumentNullException.ThrowIfNull(scope);
            ArgumentNullException.ThrowIfNull(propertyDefinition);

            if (!TryGetValue(scope, key, out double[][]? value))
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetMissingPropertyMessage());
            }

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
