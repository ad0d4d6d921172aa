/*
 * Moves a string property between a parameter scope and a bit stream in one of two encodings
 * chosen by the definition's MaxBytes. When MaxBytes is above zero, the string is stored as UTF-8:
 * a length header of MaxBytesHeaderSize bits, then the bytes zero-padded to MaxBytes and written
 * as one BitSize field. Otherwise the string must be one of the definition's Restrictions, and
 * only its index is stored, in BitSize bits. WriteValue, ReadValue and ValidateValue each repeat
 * the same MaxBytes test, so one definition drives the encoding for writing, reading and checking
 * alike.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Definition;
using Serialization;

/// <summary>
/// PropertyManger for handling a specific data type in the ProdRegs, String.
/// </summary>
internal class StringPropertyManager : PropertyManager<string>
{
    /// <inheritdoc/>
    public override Type PropertyType { get; } = typeof(string);

    /// <inheritdoc/>
    public override KindType Kind { get; } = KindType.String;

    /// <inheritdoc/>
    public override FormatType Format { get; }

    /// <inheritdoc cref="IPropertyManager.GetProperty"/>
    public override KeyValuePair<string, object> GetProperty(IParameterScope scope, ParameterKey key)
    {
        ArgumentNullException.ThrowIfNull(scope);

        if (key.Equals(ParameterKey.Empty))
        {
            throw new ArgumentException("The key must not be empty.", nameof(key));
        }

        if (false == TryGetValue(scope, key, out var value))
        {
            throw new ArgumentOutOfRangeException(nameof(key));
        }

        return new KeyValuePair<string, object>(key.PropertyName, value);
    }

    /// <inheritdoc cref="IPropertyManager.WriteValue(IBitWriter, IParameterScope, ParameterKey, IPropertyDefinition)"/>
    public override void WriteValue(IBitWriter writer, IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition)
    {
        ArgumentNullException.ThrowIfNull(writer);
        ArgumentNullException.ThrowIfNull(scope);

        if (key.Equals(ParameterKey.Empty))
        {
            throw new ArgumentException("The key must not be empty.", nameof(key));
        }

        ArgumentNullException.ThrowIfNull(propertyDefinition);

        if (false == TryGetValue(scope, key, out var value))
        {
            throw new ArgumentOutOfRangeException(nameof(key));
        }

        // A MaxBytes of zero or less selects the enumeration encoding.
        if (propertyDefinition.MaxBytes > 0)
        {
            WriteStringUtf8Value(writer, propertyDefinition, value!);
        }
        else
        {
            WriteStringEnumValue(writer, propertyDefinition, value!);
        }
    }

    private static void WriteStringUtf8Value(IBitWriter writer, IPropertyDefinition propertyDefinition, string value)
    {
        // Example: "héllo" encodes to 6 UTF-8 bytes, so with MaxBytes 8 the header holds 6 and two
        // zero bytes are appended, giving a field of fixed size whatever the text length.
        var byteArray = Encoding.UTF8.GetBytes(value);

        writer.WriteBits(byteArray.Length, propertyDefinition.MaxBytesHeaderSize);

        // When the byte count exceeds MaxBytes the pad count is negative and Enumerable.Repeat
        // throws ArgumentOutOfRangeException, after the length header has already been written.
        var padding = Enumerable.Repeat((byte)0, propertyDefinition.MaxBytes - byteArray.Length);
        var paddedArray = byteArray.Concat(padding).ToArray();
        writer.WriteBits(paddedArray, propertyDefinition.BitSize);
    }

    private static void WriteStringEnumValue(IBitWriter writer, IPropertyDefinition propertyDefinition, string value)
    {
        // The stored number is the value's position in Restrictions, so reordering Restrictions
        // changes how streams already written decode.
        var rawIndex = Array.IndexOf(propertyDefinition.Restrictions, value);
        writer.WriteBits(rawIndex, propertyDefinition.BitSize);
    }

    /// <inheritdoc cref="IPropertyManager.ReadValue(IBitReader, IEditableParameterScope, ParameterKey, IPropertyDefinition)"/>
    public override void ReadValue(IBitReader reader, IEditableParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition)
    {
        ArgumentNullException.ThrowIfNull(reader);
        ArgumentNullException.ThrowIfNull(scope);

        if (key.Equals(ParameterKey.Empty))
        {
            throw new ArgumentException("The key must not be empty.", nameof(key));
        }

        ArgumentNullException.ThrowIfNull(propertyDefinition);

        // The same MaxBytes test as in WriteValue decides which fields are consumed, so reads stay
        // aligned only when both sides use the same definition.
        var value = propertyDefinition.MaxBytes > 0 ?
                    ReadStringUtf8Value(reader, propertyDefinition) :
                    ReadStringEnumValue(reader, propertyDefinition);

        scope.AddValue(key, value);
    }

    private static string ReadStringUtf8Value(IBitReader reader, IPropertyDefinition propertyDefinition)
    {
        // The header says how many of the read bytes are real text; Take drops the rest of the
        // BitSize field, so padding zeros never reach the decoded string.
        var length = (int)reader.ReadBitsAsLong(propertyDefinition.MaxBytesHeaderSize);
        return Encoding.UTF8.GetString(
            reader.ReadBitsAsBytes(propertyDefinition.BitSize)
            .Take(length)
            .ToArray());
    }

    private static string ReadStringEnumValue(IBitReader reader, IPropertyDefinition propertyDefinition)
    {
        var rawIndex = reader.ReadBitsAsLong(propertyDefinition.BitSize);
        // The index read from the stream selects the string directly from Restrictions, the
        // reverse of WriteStringEnumValue.
        return propertyDefinition.Restrictions[rawIndex];
    }

    /// <inheritdoc cref="IPropertyManager.ValidateValue(IParameterScope, ParameterKey, IPropertyDefinition, ScopeType)"/>
    public override ValidationError? ValidateValue(IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition, ScopeType scopeType)
    {
        ArgumentNullException.ThrowIfNull(scope);
        ArgumentNullException.ThrowIfNull(propertyDefinition);

        if (false == TryGetValue(scope, key, out var value))
        {
            return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetMissingPropertyMessage());
        }

        var validationError = propertyDefinition.MaxBytes > 0 ?
                                ValidateStringUtf8Value(propertyDefinition, scopeType, value) :
                                ValidateStringEnumValue(propertyDefinition, scopeType, value);

        return validationError;
    }

    private static ValidationError? ValidateStringUtf8Value(IPropertyDefinition propertyDefinition, ScopeType scopeType, string? value)
    {
        // Only the UTF-8 encoding rejects null here; the enumeration check treats null as a value
        // that must appear in Restrictions.
        if (value is null)
        {
            return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetUtf8StringIsNull());
        }

        var byteCount = Encoding.UTF8.GetByteCount(value!);
        // The limit is the field's bit width rather than MaxBytes: with BitSize 64 a string of 9
        // UTF-8 bytes (72 bits) fails, while the message quotes MaxBytes.
        if (byteCount * 8 > propertyDefinition.BitSize)
        {
            return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetUtf8StringOutOfRange(value, propertyDefinition.MaxBytes));
        }

        return null;
    }

    private static ValidationError? ValidateStringEnumValue(IPropertyDefinition propertyDefinition, ScopeType scopeType, string? value)
    {
        // Membership uses the default string equality, which is case-sensitive, so "On" does not
        // match "on".
        if (false == propertyDefinition.Restrictions.Contains(value))
        {
            return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetEnumValueOutOfRangeMessage(value!, propertyDefinition.Restrictions));
        }

        return null;
    }
}
