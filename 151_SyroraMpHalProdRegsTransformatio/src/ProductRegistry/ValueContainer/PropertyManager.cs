namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

using System;
using System.Collections.Generic;
using Definition;
using Serialization;

/// <summary>
/// Generic implementation of IPropertyManager, which is fundamental part of this part of the ProdRegs.
/// </summary>
/// <typeparam name="T">Type bound to the actual type of the property in the ProdRegs.</typeparam>
internal abstract class PropertyManager<T> : IPropertyManager
{
    /// <inheritdoc cref="IPropertyManager.PropertyType"/>
    public abstract Type PropertyType { get; }

    /// <inheritdoc cref="IPropertyManagerMetadata.Kind"/>
    public abstract KindType Kind { get; }

    /// <inheritdoc cref="IPropertyManagerMetadata.Format"/>
    public abstract FormatType Format { get; }

    /// <inheritdoc cref="IPropertyManager.GetProperty"/>
    public abstract KeyValuePair<string, object> GetProperty(IParameterScope scope, ParameterKey key);

    /// <inheritdoc cref="IPropertyManager.WriteValue(IBitWriter, IParameterScope, ParameterKey, IPropertyDefinition)"/>
    public abstract void WriteValue(IBitWriter writer, IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition);

    /// <inheritdoc cref="IPropertyManager.ReadValue(IBitReader, IEditableParameterScope, ParameterKey, IPropertyDefinition)"/>
    public abstract void ReadValue(IBitReader reader, IEditableParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition);

    /// <summary>
    /// For a given key, try to get a value from the scope.
    /// </summary>
    /// <param name="scope">The scope where the value should be read from.</param>
    /// <param name="key">The key that identifies the value.</param>
    /// <param name="value">The value to be fetched.</param>
    /// <returns>true if the scope has a value for the key, otherwise false.</returns>
    protected static bool TryGetValue(IParameterScope scope, ParameterKey key, out T value)
    {
        // The scope is checked here so every manager gets the same null guard before any lookup.
        ArgumentNullException.ThrowIfNull(scope);
        return scope.TryGetValue(key, out value);
    }

    /// <inheritdoc cref="IPropertyManager.ValidateValue(IParameterScope, ParameterKey, IPropertyDefinition, ScopeType)"/>
    public abstract ValidationError? ValidateValue(IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition, ScopeType scopeType);

    /// <summary>
    /// Provides conversion between raw unscaled 64 bit values and double values with a moving range and precision scaling so they can be stored in the ProdRegs.
    /// </summary>
    protected class DoubleConverter
    {
        private readonly double factor;
        private readonly double minValue;
        private readonly int precision;

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleConverter"/> class.
        /// </summary>
        /// <param name="precision">Precision is the number of decimals to store.</param>
        /// <param name="minValue">The offset value used to create the moving range.</param>
        public DoubleConverter(int precision, double minValue)
        {
            this.minValue = minValue;
            this.precision = precision;
            // The factor is 10 to the power of precision, for example 100 for two decimals. A
            // negative precision gives a fraction and so stores coarser steps.
            this.factor = Math.Pow(10, precision);
        }

        /// <summary>
        /// A single conversion that take a double value vand convert into the raw value stored in the ProdRegs.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <returns>The raw unscaled 64 bit value.</returns>
        /// <exception cref="ArithmeticException">If the value is above the max value.</exception>
        public long Convert(double value)
        {
            // The subtraction and scaling run in decimal so that values such as 0.1 keep their
            // exact decimal digits before rounding. Example: precision 1, min -10, value 2.5 gives
            // (2.5 + 10) * 10 = 125.
            var doubleDif = (decimal)value - (decimal)this.minValue;
            var dif = doubleDif * (decimal)this.factor;
            // Midpoints round away from zero, so with precision 0 a difference of 2.5 becomes 3
            // and -2.5 becomes -3. The cast to long, not the write, is where a difference too
            // large for 64 bits would fail.
            var roundedDif = (long)Math.Round(dif, 0, MidpointRounding.AwayFromZero);
            return roundedDif;
        }

        /// <summary>
        /// A single conversion that take a raw value stored in the ProdRegs and convert into a double value.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <returns>A scaled from the raw value and transformed with specified min, precision and max values from the ProdRegs definition.</returns>
        public double ConvertBack(long value)
        {
            // Reversing the example above, raw 125 with precision 1 and min -10 gives 12.5 - 10 =
            // 2.5.
            decimal doubleValue = value / (decimal)this.factor;
            decimal sum = doubleValue + (decimal)this.minValue;
            // The result is rounded again to the stated precision, so the sum drops digits that
            // decimal arithmetic would otherwise carry back into the double.
            double roundedSum = (double)Math.Round(sum, Math.Max(this.precision, 0), MidpointRounding.AwayFromZero);
            return roundedSum;
        }
    }

    /// <summary>
    /// Provides conversions for an integer moving range.
    /// </summary>
    protected class IntConverter
    {
        private readonly int minValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="IntConverter"/> class.
        /// </summary>
        /// <param name="minValue">The offset value used to create the moving range.</param>
        public IntConverter(int minValue)
        {
            this.minValue = minValue;
        }

        /// <summary>
        /// Convert the provided parameter in the moving range representation.
        /// </summary>
        /// <param name="value">Parameter to be converted.</param>
        /// <returns>The moving range representation os the provided parameter.</returns>
        public long Convert(int value)
        {
            // The stored value is the distance above the minimum. For example, min -5 and value 3
            // give 8, and a value below min gives a negative result.
            return (long)value - this.minValue;
        }

        /// <summary>
        /// Convert the moving range value to the unit value.
        /// </summary>
        /// <param name="value">The moving range value.</param>
        /// <returns>The converted value.</returns>
        public int ConvertBack(long value)
        {
            // The raw value is cast to int before the offset is added, so raw values outside the
            // int range wrap instead of throwing.
            return (int)value + this.minValue;
        }
    }

    /// <summary>
    /// Provides conversions for boolean values.
    /// </summary>
    protected class BoolConverter
    {
        /// <summary>
        /// Convert a boolean into a 64 bit unscaled int value.
        /// </summary>
        /// <param name="value">The boolean to be converted.</param>
        /// <returns>True will result in 1, else result is 0.</returns>
        public long Convert(bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// Convert a 64 bit unscaled int value into a boolean.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <returns>0 will result in false, anything else results in true.</returns>
        public bool ConvertBack(long value)
        {
            // Any nonzero raw value reads back as true, not only 1.
            return value != 0;
        }
    }
}
