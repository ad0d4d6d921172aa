/*
 * Handles double-valued parameters: fetching them from a scope as a named pair, encoding them into
 * a fixed number of bits, decoding bits back into an editable scope, and checking them against the
 * property definition's limits. Encoding and decoding both build a DoubleConverter from the
 * definition's Precision and MinValue. A value read back therefore depends on using the same
 * definition that wrote it.
 */
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal class DoublePropertyManager : PropertyManager<double>
    {
        /// <summary>
        /// Never assigned, so it holds the default value of KindType.
        /// </summary>
        public override KindType Kind { get; }

        public override FormatType Format { get; }

        public override Type PropertyType { get; } = typeof(double);

        public override KeyValuePair<string, object> GetProperty(IParameterScope scope, ParameterKey key)
        {
            ArgumentNullException.ThrowIfNull(scope, nameof(scope));

            if (key.Equals(ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            if (TryGetValue(scope, key, out double value) == false)
            {
                throw new ArgumentOutOfRangeException(nameof(key));
            }

            return new KeyValuePair<string, object>(key.PropertyName, value);
        }

        public override void WriteValue(IBitWriter writer, IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition)
        {
            ArgumentNullException.ThrowIfNull(writer, nameof(writer));
            ArgumentNullException.ThrowIfNull(scope, nameof(scope));

            if (key.Equals(ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            ArgumentNullException.ThrowIfNull(propertyDefinition, nameof(propertyDefinition));

            // Throws before the converter is built if the scope holds no value for the key, so
            // nothing reaches the writer.
            if (TryGetValue(scope, key, out double value) == false)
            {
                throw new ArgumentOutOfRangeException(nameof(key));
            }

            // Precision and MinValue feed the converter, and the result is written in BitSize
            // bits.
            var converter = new DoubleConverter(propertyDefinition.Precision, propertyDefinition.MinValue);
            writer.WriteBits(converter.Convert(value), propertyDefinition.BitSize);
        }

        public override void ReadValue(IBitReader reader, IEditableParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition)
        {
            ArgumentNullException.ThrowIfNull(reader, nameof(reader));
            ArgumentNullException.ThrowIfNull(scope, nameof(scope));

            if (key.Equals(ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            ArgumentNullException.ThrowIfNull(propertyDefinition, nameof(propertyDefinition));

            var converter = new DoubleConverter(propertyDefinition.Precision, propertyDefinition.MinValue);
            var value = reader.ReadBitsAsLong(propertyDefinition.BitSize);
            // The decoded double is added to the editable scope under the given key; this method
            // returns nothing.
            scope.AddValue(key, converter.ConvertBack(value));
        }

        public override ValidationError ValidateValue(IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition, ScopeType scopeType)
        {
            ArgumentNullException.ThrowIfNull(scope, nameof(scope));
            ArgumentNullException.ThrowIfNull(propertyDefinition, nameof(propertyDefinition));

            // Checks run in the order missing, below minimum, above maximum, and only the first
            // failure is returned, so a property yields at most one error.
            if (TryGetValue(scope, key, out var value) == false)
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetMissingPropertyMessage());
            }

            // Both bounds are inclusive: with MinValue 0 and MaxValue 10, the values 0 and 10
            // pass, while 12 yields the above-maximum message built with 10.
            if (value < propertyDefinition.MinValue)
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetBelowMinValueMessage(propertyDefinition.MinValue));
            }

            if (value > propertyDefinition.MaxValue)
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetAboveMaxValueMessage(propertyDefinition.MaxValue));
            }

            return null;
        }
    }
}
