/*
 * Stores, serializes and checks single int parameters that a parameter scope holds under a
 * ParameterKey. GetProperty and WriteValue read the value through the inherited TryGetValue.
 * ReadValue decodes bits from a reader and adds the result to an editable scope. WriteValue and
 * ReadValue both build an IntConverter from the definition's MinValue and use BitSize bits per
 * value. A value written with one definition therefore has to be read back with the same MinValue
 * and BitSize.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal class IntPropertyManager : PropertyManager<int>
    {
        public override Definition.KindType Kind { get; } = Definition.KindType.Int;

        public override Type PropertyType { get; } = typeof(int);

        public override Definition.FormatType Format { get; }

        /// <summary>
        /// Returns the value paired with the key's PropertyName. An empty key raises
        /// ArgumentException, and a key with no int value in the scope raises
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override KeyValuePair<string, object> GetProperty(IParameterScope scope, Definition.ParameterKey key)
        {
            ArgumentNullException.ThrowIfNull(scope);
            if (key.Equals(Definition.ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            if (!TryGetValue(scope, key, out var value))
            {
                throw new ArgumentOutOfRangeException(nameof(key));
            }

            return new KeyValuePair<string, object>(key.PropertyName, value);
        }

        public override void WriteValue(Serialization.IBitWriter writer, IParameterScope scope, Definition.ParameterKey key, Definition.IPropertyDefinition propertyDefinition)
        {
            ArgumentNullException.ThrowIfNull(writer);
            ArgumentNullException.ThrowIfNull(scope);
            if (key.Equals(Definition.ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            ArgumentNullException.ThrowIfNull(propertyDefinition);

            if (!TryGetValue(scope, key, out int value))
            {
                throw new ArgumentOutOfRangeException(nameof(key));
            }

            // MinValue is cast to int before the converter is built, and ReadValue makes the same
            // cast, so both directions set up the converter identically.
            var converter = new IntConverter((int)propertyDefinition.MinValue);
            writer.WriteBits(converter.Convert(value), propertyDefinition.BitSize);
        }

        public override void ReadValue(Serialization.IBitReader reader, IEditableParameterScope scope, Definition.ParameterKey key, Definition.IPropertyDefinition propertyDefinition)
        {
            ArgumentNullException.ThrowIfNull(reader);
            ArgumentNullException.ThrowIfNull(scope);
            if (key.Equals(Definition.ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            ArgumentNullException.ThrowIfNull(propertyDefinition);

            var converter = new IntConverter((int)propertyDefinition.MinValue);
            var bitsAsLong = reader.ReadBitsAsLong(propertyDefinition.BitSize);
            // The decoded int goes into the scope as it is, with no check against MinValue or
            // MaxValue; that is left to ValidateValue.
            scope.AddValue(key, converter.ConvertBack(bitsAsLong));
        }

        /// <summary>
        /// Returns null when the value is present and lies within MinValue..MaxValue inclusive.
        /// Otherwise it returns a ValidationError for the first failing rule, checked as missing,
        /// then below minimum, then above maximum. For example, with MinValue 0 and MaxValue 10, a
        /// value of 10 passes and 11 gives the above-maximum error.
        /// </summary>
        public override ValidationError? ValidateValue(IParameterScope scope, Definition.ParameterKey key, Definition.IPropertyDefinition propertyDefinition, ScopeType scopeType)
        {
            ArgumentNullException.ThrowIfNull(scope);
            ArgumentNullException.ThrowIfNull(propertyDefinition);

            if (!TryGetValue(scope, key, out int value))
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetMissingPropertyMessage());
            }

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
