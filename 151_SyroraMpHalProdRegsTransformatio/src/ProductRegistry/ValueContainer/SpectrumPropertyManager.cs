/*
 * Stores a spectrum as a two-row jagged array, with row 0 holding the frequencies and row 1 the
 * amplitude at each frequency, and moves it between a parameter scope and a bit stream. Only
 * amplitudes travel in the stream: WriteValue packs each one as a fixed-width field through
 * DoubleConverter, and ReadValue rebuilds row 0 from the definition's Frequencies and reads one
 * field per frequency. The reader takes its count from the definition, not the stream, so a write
 * stays aligned only when row 1 has one amplitude per defined frequency. ValidateValue checks that
 * count, the frequencies and the range.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

using System;
using System.Collections.Generic;
using System.Linq;
using Definition;
using Serialization;

/// <summary>
/// PropertyManger for handling a specific data type in the ProdRegs, Spectrum.
/// </summary>
internal class SpectrumPropertyManager : PropertyManager<double[][]>
{
    /// <inheritdoc/>
    public override Type PropertyType { get; } = typeof(double[][]);

    /// <inheritdoc/>
    public override KindType Kind { get; }

    /// <inheritdoc/>
    public override FormatType Format { get; } = FormatType.Curve;

    /// <inheritdoc cref="IPropertyManager.GetProperty"/>
    public override KeyValuePair<string, object> GetProperty(IParameterScope scope, ParameterKey key)
    {
        ArgumentNullException.ThrowIfNull(scope);

        if (key.Equals(ParameterKey.Empty))
        {
            throw new ArgumentException("The key must not be empty.", nameof(key));
        }

        // A missing key is thrown as an out-of-range argument here, while ValidateValue reports
        // the same case as a ValidationError.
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

        // Any shape other than the two rows (frequencies, amplitudes) is refused before a single
        // bit is written, so the stream is left untouched.
        if (value!.Length != 2)
        {
            throw new ArgumentOutOfRangeException(nameof(key));
        }

        // With Precision 2 and MinValue -10, an amplitude of 3.456 becomes (3.456 + 10) * 100 =
        // 1345.6, rounded away from zero to 1346 and written in BitSize bits.
        var converter = new DoubleConverter(propertyDefinition.Precision, propertyDefinition.MinValue);

        // Write y (amplitude) values only, as x is only a reference specifying the frequency bands in a lookup table.
        foreach (var spectrum in value[1])
        {
            writer.WriteBits(converter.Convert(spectrum), propertyDefinition.BitSize);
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

        var spectrum = new double[2][];

        // spectrum[0] represent the frequency values (x).
        spectrum[0] = propertyDefinition.Frequencies.ToArray();

        // spectrum[1] represent the amplitude values (y).
        spectrum[1] = new double[spectrum[0].Length];

        var converter = new DoubleConverter(propertyDefinition.Precision, propertyDefinition.MinValue);

        // Reads exactly one BitSize field per defined frequency; with Precision 2 and MinValue
        // -10, a raw 1346 comes back as 1346 / 100 - 10 = 3.46.
        for (var i = 0; i < propertyDefinition.Frequencies.Count(); i++)
        {
            var rawValue = reader.ReadBitsAsLong(propertyDefinition.BitSize);
            spectrum[1][i] = converter.ConvertBack(rawValue);
        }

        scope.AddValue(key, spectrum);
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

        // Frequencies must match the definition element by element and in order, because they are
        // never written and a read always restores the defined list.
        if (false == propertyDefinition.Frequencies.SequenceEqual(value![0]))
        {
            return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetFrequenciesDoesNotMatch(propertyDefinition.Frequencies));
        }

        // The amplitude count must equal the frequency count, since that count is what ReadValue
        // uses to decide how many fields to consume.
        if (value[1].Length != propertyDefinition.Frequencies.Count())
        {
            return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetValuesDoesNotMatchFrequencies(propertyDefinition.Frequencies));
        }

        // Bounds are inclusive, and the check stops at the first amplitude outside
        // MinValue..MaxValue, so only one error is reported even when several are out of range.
        foreach (var spectrum in value[1])
        {
            if (spectrum < propertyDefinition.MinValue)
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetBelowMinValueMessage(propertyDefinition.MinValue));
            }

            if (spectrum > propertyDefinition.MaxValue)
            {
                return new ValidationError(scopeType, propertyDefinition.UnitName, propertyDefinition.Name, PropertyManagerMessages.GetAboveMaxValueMessage(propertyDefinition.MaxValue));
            }
        }

        // Null means the value passed every check.
        return null;
    }
}
