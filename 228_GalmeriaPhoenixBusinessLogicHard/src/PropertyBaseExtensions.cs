namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Provides extenions methods for PropertyBase.
    /// </summary>
    public static class PropertyBaseExtensions
    {
        /// <summary>
        /// Converts dictionary of PropertyBaseValue objects to PropertyBase object dictionary.
        /// </summary>
        /// <param name="properties">Dictionary to convert.</param>
        /// <returns>Dictionary with PropertyBase objects.</returns>
        public static Dictionary<string, object> ToObjectDictionary(this IDictionary<string, PropertyBase> properties)
        {
            // Dictionary of 'Name - Object' where object will be set to standard .Net type.
            return properties?.ToDictionary(
                p => p.Key, 
                p => (object)p.Value?.ToKeyValuePair().Value);
        }

        /// <summary>
        /// Converts PropertyBase list to Dictionary of Name and Value.
        /// </summary>
        /// <param name="properties">PropertyBase list to be converted.</param>
        /// <returns>Dictionary of Name and Value.</returns>
        public static IReadOnlyDictionary<string, object> ToReadOnlyDictionary(this IEnumerable<PropertyBase> properties)
        {
            // A null sequence returns null. A null element throws NullReferenceException when its
            // Name is read. Two properties with the same Name make ToDictionary throw
            // ArgumentException.
            return properties?.ToDictionary(property => property.Name, GetPropertyBaseValue);
        }

        /// <summary>
        /// Converts dictionary of key-value pair to PropertyBase objects.
        /// </summary>
        /// <param name="properties">Dictionary to convert.</param>
        /// <returns>Dictionary with PropertyBase objects.</returns>
        public static Dictionary<string, PropertyBase> ToPropertyBaseDictionary(this IReadOnlyDictionary<string, object> properties)
        {
            // There is no null check here, unlike the other converters. Every value must be
            // non-null and of a supported type, or one ArgumentException aborts the whole
            // conversion.
            return properties.ToDictionary(p => p.Key, p => p.ToPropertyBase());
        }

        /// <summary>
        /// Converts Dictionary value to PropertyBase object.
        /// </summary>
        /// <param name="keyValuePair">Key value pair which will be converted to property.</param>
        /// <returns>The object having set to property name and value of pair.</returns>
        /// <exception cref="ArgumentException">If value type is not supported or value is not set.</exception>
        public static PropertyBase ToPropertyBase(this KeyValuePair<string, object> keyValuePair)
        {
            // Case order matters. Through array covariance, string[], double[][] and int[][] also
            // match object[], so they must stay above that case. Boxed numbers match only their
            // exact type, so a long or float falls through to default.
            switch (keyValuePair.Value)
            {
                case bool value:
                    return new BooleanProperty(keyValuePair.Key, value);
                case string value:
                    return new StringProperty(keyValuePair.Key, value);
                case Spectrum value:
                    return new SpectrumProperty(keyValuePair.Key, value);
                case double value:
                    return new DoubleProperty(keyValuePair.Key, value);
                case double[] value:
                    return new VectorDoubleProperty(keyValuePair.Key, value);
                case double[][] value:
                    return new MatrixDoubleProperty(keyValuePair.Key, value);
                case int value:
                    return new IntProperty(keyValuePair.Key, value);
                case int[] value:
                    return new VectorIntProperty(keyValuePair.Key, value);
                case int[][] value:
                    return new MatrixIntProperty(keyValuePair.Key, value);
                case DateTime value:
                    return new DateTimeProperty(keyValuePair.Key, value);
                case Version value:
                    return new VersionProperty(keyValuePair.Key, value);
                case uint value:
                    return new UIntProperty(keyValuePair.Key, value);
                case string[] value:
                    return new VectorStringProperty(keyValuePair.Key, value);
                case object[] value:
                    // Any other reference-type array is stored as strings, so converting it back
                    // yields a string[], not the original element type. A null element throws
                    // NullReferenceException from ToString.
                    return new VectorStringProperty(keyValuePair.Key, value.Select(x => x.ToString()).ToArray());
                // This is checked after the type cases because type patterns never match null.
                case null:
                    throw new ArgumentException("Value is null, so PropertyBase type cannot be determined");
                default:
                    throw new ArgumentException($"Value type '{keyValuePair.Value.GetType()}' is not supported");
            }
        }

        /// <summary>
        /// Extracts the value of a <see cref="PropertyBase"/>, assigns it to <see cref="object"/>, and returns the object value.
        /// </summary>
        /// <param name="property">The PropertyBase instance to extract the value from.</param>
        /// <returns>The value within the instance.</returns>
        /// <exception cref="NotSupportedException">Throws an exception if no PropertyBase type matches <paramref name="property"/>.</exception>
        public static object GetPropertyBaseValue(PropertyBase property)
        {
            // A null property matches no case and reaches default, where GetType throws
            // NullReferenceException instead of NotSupportedException.
            switch (property)
            {
                case BooleanProperty booleanProperty:
                    return booleanProperty.Value;
                case DateTimeProperty dateTimeProperty:
                    return dateTimeProperty.Value;
                case DoubleProperty doubleProperty:
                    return doubleProperty.Value;
                case IntProperty intProperty:
                    return intProperty.Value;
                case MatrixDoubleProperty matrixDoubleProperty:
                    return matrixDoubleProperty.Value;
                case MatrixIntProperty matrixIntProperty:
                    return matrixIntProperty.Value;
                case StringProperty stringProperty:
                    return stringProperty.Value;
                case UIntProperty uintProperty:
                    return uintProperty.Value;
                case VectorDoubleProperty vectorDoubleProperty:
                    return vectorDoubleProperty.Value;
                case VectorIntProperty vectorIntProperty:
                    return vectorIntProperty.Value;
                case VectorStringProperty vectorStringProperty:
                    return vectorStringProperty.Value;
                case VersionProperty versionProperty:
                    return versionProperty.Value;
                case SpectrumProperty spectrumProperty:
                    return spectrumProperty.Value;
                default:
                    throw new NotSupportedException($"The type {property.GetType()} is not supported.");
            }
        }

        /// <summary>
        /// Converts <see cref="PropertyBase"/> to <see cref="KeyValuePair{TKey,TValue}"/>.
        /// </summary>
        private static KeyValuePair<string, object> ToKeyValuePair(this PropertyBase propertyBase)
        {
            // This must cover the same property types as ToPropertyBase so values can be converted
            // both ways. An unknown subtype throws ArgumentException, which aborts
            // ToObjectDictionary for the whole dictionary.
            switch (propertyBase)
            {
                case BooleanProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case StringProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case SpectrumProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case DoubleProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case VectorDoubleProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case MatrixDoubleProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case IntProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case VectorIntProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case MatrixIntProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case DateTimeProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case VersionProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case UIntProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                case VectorStringProperty property:
                    return new KeyValuePair<string, object>(property.Name, property.Value);
                default:
                    throw new ArgumentException("Invalid argument", nameof(propertyBase));

            }
        }
    }
}
