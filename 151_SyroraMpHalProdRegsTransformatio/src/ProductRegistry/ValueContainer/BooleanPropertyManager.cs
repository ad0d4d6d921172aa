/*
 * Reads, writes, looks up and validates boolean parameter values held in parameter scopes. Values
 * come from scopes through the base class's TryGetValue and are serialized with a BoolConverter
 * into a bit field whose width comes from the property definition. They are read back from bits
 * into an editable scope. Validation only checks that a value is present.
 */
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal class BooleanPropertyManager : PropertyManager<bool>
    {
        public override KindType Kind { get; } = KindType.Boolean;

        /// <summary>
        /// Never assigned, so it holds the default value of FormatType.
        /// </summary>
        public override FormatType Format { get; }

        public override Type PropertyType { get; } = typeof(bool);

        public override KeyValuePair<string, object> GetProperty(IParameterScope scope, ParameterKey key)
        {
            ArgumentNullException.ThrowIfNull(scope, nameof(scope));

            if (key.Equals(ParameterKey.Empty))
            {
                throw new ArgumentException("The key must not be empty.", nameof(key));
            }

            // A missing value is reported as ArgumentOutOfRangeException naming the key rather
            // than as a lookup result.
            if (TryGetValue(scope, key, out bool value) == false)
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

            // Every argument is checked before the scope is read, so a bad call fails before
            // anything is written.
            ArgumentNullException.ThrowIfNull(propertyDefinition, nameof(propertyDefinition));

            if (TryGetValue(scope, key, out var value) == false)
            {
                throw new ArgumentOutOfRangeException(nameof(key));
            }

            var converter = new BoolConverter();
            // The converted value is written in exactly BitSize bits taken from the property
            // definition.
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

            var converter = new BoolConverter();
            // Consumes BitSize bits from the reader, so this read must use the same definition as
            // the matching write to keep later fields aligned.
            var value = reader.ReadBitsAsLong(propertyDefinition.BitSize);
            scope.AddValue(key, converter.ConvertBack(value));
        }

        public override ValidationError ValidateValue(IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition, ScopeType scopeType)
        {
            ArgumentNullException.ThrowIfNull(scope, nameof(scope));
            ArgumentNullException.ThrowIfNull(propertyDefinition, nameof(propertyDefinition));

            // Unlike the other methods, this one does not check the key for being empty; a missing
            // value yields an error object, a present one yields null, and booleans get no range
            // check.
            if (TryGetValue(scope, key, out _) == false)
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetMissingPropertyMessage());
            }

            return null;
        }
    }
}
