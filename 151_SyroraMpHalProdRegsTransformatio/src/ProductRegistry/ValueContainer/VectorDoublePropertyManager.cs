/*
 * Moves a one-dimensional array of doubles between a parameter scope and a bit stream, packing
 * each element into a fixed-width BitSize field through DoubleConverter with the definition's
 * Precision and MinValue. The element count is never written: ReadValue takes it from the
 * definition's only dimension, so WriteValue must receive an array of that length to keep later
 * fields aligned. ValidateValue checks that length and the MinValue..MaxValue range of each
 * element, which are the rules a value must meet before it is written.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

using System;
using System.Collections.Generic;
using System.Linq;
using Definition;
using Serialization;

/// <summary>
/// PropertyManger for handling a specific data type in the ProdRegs, VectorDouble.
/// </summary>
internal class VectorDoublePropertyManager : PropertyManager<double[]>
{
    /// <inheritdoc/>
    public override Type PropertyType { get; } = typeof(double[]);

    /// <inheritdoc/>
    public override KindType Kind { get; }

    /// <inheritdoc/>
    public override FormatType Format { get; } = FormatType.Vector;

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

        // With Precision 1 and MinValue 0, the element 2.25 becomes 2.25 * 10 = 22.5, rounded away
        // from zero to 23; elements are written in order with no count or separator.
        var converter = new DoubleConverter(propertyDefinition.Precision, propertyDefinition.MinValue);
        foreach (var item in value!)
        {
            writer.WriteBits(converter.Convert(item), propertyDefinition.BitSize);
        }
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

        // Note: Single is used to verify the existence of exactly one dimension. Multiple dimensions are not supported.
        var parameter = new double[propertyDefinition.Dimensions.Single()];
        var converter = new DoubleConverter(propertyDefinition.Precision, propertyDefinition.MinValue);

        // Dimensions.Single() throws InvalidOperationException unless the definition has exactly
        // one dimension. A raw 23 comes back as 23 / 10 + 0 = 2.3 with Precision 1, so values
        // survive only to Precision decimals.
        for (var i = 0; i < propertyDefinition.Dimensions.Single(); i++)
        {
            var rawValue = reader.ReadBitsAsLong(propertyDefinition.BitSize);
            parameter[i] = converter.ConvertBack(rawValue);
        }

        scope.AddValue(key, parameter);
    }

    /// <inheritdoc cref="IPropertyManager.ValidateValue(IParameterScope, ParameterKey, IPropertyDefinition, ScopeType)"/>
    public override ValidationError? ValidateValue(IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition, ScopeType scopeType)
    {
        ArgumentNullException.ThrowIfNull(scope);
        ArgumentNullException.ThrowIfNull(propertyDefinition);

        // A missing value is reported as an error instead of being thrown as in GetProperty and
        // WriteValue.
        if (false == TryGetValue(scope, key, out var value))
        {
            return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetMissingPropertyMessage());
        }

        // Note: Single is used to verify the existence of exactly one dimension. Multiple dimensions are not supported.
        if (value!.Length != propertyDefinition.Dimensions.Single())
        {
            return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetDimensionsOutOfRange(propertyDefinition.Dimensions));
        }

        foreach (var parameter in value)
        {
            // Bounds are inclusive and checked on the unconverted value; the first element outside
            // them ends the check with a single error.
            if (parameter < propertyDefinition.MinValue)
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetBelowMinValueMessage(propertyDefinition.MinValue));
            }

            if (parameter > propertyDefinition.MaxValue)
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetAboveMaxValueMessage(propertyDefinition.MaxValue));
            }
        }

        // Null means the array has the defined length and every element is in range.
        return null;
    }
}
