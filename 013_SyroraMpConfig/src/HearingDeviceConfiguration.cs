namespace Syrora.MpConfig
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Encapsulates collection of key and values and supports the equality operator
    /// </summary>
    public class HearingDeviceConfiguration
    {
        /// <summary>
        /// This is null only for instances made with the public constructor. Members treat that
        /// state as an empty configuration.
        /// </summary>
        private readonly ReadOnlyDictionary<string, object> properties;

        private int? hashCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="HearingDeviceConfiguration"/> class.
        /// </summary>
        public HearingDeviceConfiguration()
        {
            // CacheId is lazy, so the concatenated key is built only on first use and then reused.
            this.CacheId = new Lazy<string>(this.CreateCacheId);
        }

        /// <summary>
        /// Gets the cached identifier for this hearing device configuration.
        /// </summary>
        internal Lazy<string> CacheId { get; }

        /// <summary>
        /// Gets the configuration parameter list.
        /// </summary>
        public ReadOnlyDictionary<string, object> Properties => this.properties ?? new ReadOnlyDictionary<string, object>(new Dictionary<string, object>());

        /// <summary>
        /// Tries to read a property value
        /// </summary>
        /// <param name="key">Name of the property</param>
        /// <param name="value">The resulting value</param>
        /// <typeparam name="T">The expected type of the data</typeparam>
        /// <returns>True if the property with the given key and type exists; otherwise false.</returns>
        public bool TryGetPropertyValue<T>(string key, out T value)
        {
            // A null dictionary means there are no properties, so the lookup fails and returns
            // false.
            if (this.properties != null && this.properties.TryGetValue(key, out var outValue) && outValue is T typedValue)
            {
                value = typedValue;
                return true;
            }

            value = default;

            return false;
        }

        /// <summary>
        /// Creates a new <see cref="HearingDeviceConfiguration"/> object based on the provided parameters
        /// </summary>
        /// <param name="properties">Parameter values</param>
        /// <returns>A new instance of the <see cref="HearingDeviceConfiguration"/> object that contains the provided properties.</returns>
        public static HearingDeviceConfiguration Create(params (string Key, object Value)[] properties)
        {
            // A null array gives a null configuration, not an empty one.
            if (properties is null)
            {
                return null;
            }

            // ToDictionary throws on a duplicate key. Passing ("A", x) twice fails instead of
            // keeping the last value.
            return new HearingDeviceConfiguration(
                properties.ToDictionary(
                    x => x.Key,
                    x =>
                    {
                        // Each value is checked while the dictionary is being built. One
                        // unsupported value aborts the whole creation.
                        ValidateTypeIsSupported(x.Value);
                        return x.Value;
                    }));
        }

        /// <summary>
        /// Creates a new <see cref="HearingDeviceConfiguration"/> object based on the provided parameters
        /// </summary>
        /// <param name="properties">Parameter values</param>
        /// <returns>A new instance of the <see cref="HearingDeviceConfiguration"/> object that contains the provided properties.</returns>
        public static HearingDeviceConfiguration Create(params KeyValuePair<string, object>[] properties)
        {
            return Create((IEnumerable<KeyValuePair<string, object>>)properties);
        }

        /// <summary>
        /// Creates a new <see cref="HearingDeviceConfiguration"/> object based on the provided parameters
        /// </summary>
        /// <param name="properties">Parameter values</param>
        /// <returns>A new instance of the <see cref="HearingDeviceConfiguration"/> object that contains the provided properties.</returns>
        public static HearingDeviceConfiguration Create(IEnumerable<KeyValuePair<string, object>> properties)
        {
            if (properties is null)
            {
                return null;
            }

            return new HearingDeviceConfiguration(
                properties.ToDictionary(
                    kvp => kvp.Key,
                    kvp =>
                    {
                        ValidateTypeIsSupported(kvp.Value);
                        return kvp.Value;
                    }));
        }

        /// <summary>
        /// Creates a new <see cref="HearingDeviceConfiguration"/> with existing properties and new/updated ones. It does not modify the original data.
        /// </summary>
        /// <param name="newProperties">New/updated properties.</param>
        /// <returns>The new instance of <see cref="HearingDeviceConfiguration"/>.</returns>
        public HearingDeviceConfiguration WithProperties(params (string Key, object Value)[] newProperties)
        {
            ArgumentNullException.ThrowIfNull(newProperties, nameof(newProperties));

            // With no existing properties, the new set is passed to Create. There duplicate keys
            // throw, unlike the overwrite in the loop below.
            if (this.properties == null)
            {
                return Create(newProperties);
            }

            // Copying the data keeps this instance unchanged. Later keys overwrite earlier ones,
            // so ("A", "1") then ("A", "2") leaves "2".
            var properties = this.properties.ToDictionary(k => k.Key, v => v.Value);
            foreach (var p in newProperties)
            {
                ValidateTypeIsSupported(p.Value);
                properties[p.Key] = p.Value;
            }

            return new HearingDeviceConfiguration(properties);
        }

        /// <summary>
        /// Creates a new <see cref="HearingDeviceConfiguration"/> with existing properties and new/updated ones. It does not modify the original data.
        /// </summary>
        /// <param name="newProperties">New/updated properties.</param>
        /// <returns>The new instance of <see cref="HearingDeviceConfiguration"/>.</returns>
        public HearingDeviceConfiguration WithProperties(params KeyValuePair<string, object>[] newProperties)
        {
            return this.WithProperties((IEnumerable<KeyValuePair<string, object>>)newProperties);
        }

        /// <summary>
        /// Creates a new <see cref="HearingDeviceConfiguration"/> with existing properties and new/updated ones. It does not modify the original data.
        /// </summary>
        /// <param name="newProperties">New/updated properties.</param>
        /// <returns>The new instance of <see cref="HearingDeviceConfiguration"/>.</returns>
        public HearingDeviceConfiguration WithProperties(IEnumerable<KeyValuePair<string, object>> newProperties)
        {
            ArgumentNullException.ThrowIfNull(newProperties, nameof(newProperties));

            // Unlike the tuple overload, this path always copies into a dictionary. Duplicate new
            // keys therefore overwrite rather than throw.
            var properties = this.properties?.ToDictionary(k => k.Key, v => v.Value) ?? new Dictionary<string, object>();
            foreach (var p in newProperties)
            {
                ValidateTypeIsSupported(p.Value);
                properties[p.Key] = p.Value;
            }

            return new HearingDeviceConfiguration(properties);
        }

        private HearingDeviceConfiguration(Dictionary<string, object> properties)
        {
            // The wrapper is the only reference kept. Callers receive the read-only view, which is
            // what lets the hash be cached.
            this.properties = new ReadOnlyDictionary<string, object>(properties);
            this.CacheId = new Lazy<string>(this.CreateCacheId);
        }

        private static void ValidateTypeIsSupported(object value)
        {
            // Only string, uint and Version are accepted. An int such as 5 is rejected even though
            // 5u would be allowed.
            if (!(value is string || value is uint || value is Version))
            {
                if (value is null)
                {
                    throw new ArgumentException("Null is not supported as a property value as part of HearingDeviceConfiguration");
                }
                else
                {
                    throw new ArgumentException(value.GetType().Name + " is not supported as a property value type as part of HearingDeviceConfiguration");
                }
            }
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            // Sorting by key makes insertion order irrelevant. Values are then compared with their
            // own Equals.
            return this.Properties.OrderBy(x => x.Key).SequenceEqual(((HearingDeviceConfiguration)obj).Properties.OrderBy(x => x.Key));
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Caching is valid because the properties cannot change after construction.
            if (this.hashCode != null)
            {
                return this.hashCode.Value;
            }

            // A configuration with no dictionary always hashes to 0.
            if (this.properties is null)
            {
                this.hashCode = 0;
                return this.hashCode.Value;
            }

            var calculatedHashCode = 17;
            // Only these six well-known keys feed the hash. Configurations that are equal hold the
            // same values for them, so their hashes still agree. Configurations lacking all six
            // hash to 17.
            if (this.properties.TryGetValue("HIPC.InternalInstrumentModel", out var value))
            {
                calculatedHashCode = (calculatedHashCode * 23) + value.GetHashCode();
            }

            if (this.properties.TryGetValue("ReleasePackageVersion", out var value1))
            {
                calculatedHashCode = (calculatedHashCode * 23) + value1.GetHashCode();
            }

            if (this.properties.TryGetValue("HIPC.HardwarePlatform", out var value2))
            {
                calculatedHashCode = (calculatedHashCode * 23) + value2.GetHashCode();
            }

            if (this.properties.TryGetValue("HIPC.Style", out var value3))
            {
                calculatedHashCode = (calculatedHashCode * 23) + value3.GetHashCode();
            }

            if (this.properties.TryGetValue("HIPC.FittingLevel", out var value4))
            {
                calculatedHashCode = (calculatedHashCode * 23) + value4.GetHashCode();
            }

            if (this.properties.TryGetValue("HIPC.Vent", out var value5))
            {
                calculatedHashCode = (calculatedHashCode * 23) + value5.GetHashCode();
            }

            this.hashCode = calculatedHashCode;

            return this.hashCode.Value;
        }

        /// <summary>
        /// The values are joined in dictionary enumeration order with no separator. For example,
        /// "A" and 1u give "A1", so different splits of text can produce the same id.
        /// </summary>
        private string CreateCacheId()
        {
            // while Concat is far more readable, StringBuilder is significantly more performant and this code is heavily executed
            if (this.properties?.Values == null)
            {
                return string.Empty;
            }

            var resultBuilder = new StringBuilder(200);
            foreach (var property in this.properties.Values)
            {
                resultBuilder.Append(property);
            }

            return resultBuilder.ToString();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            if (this.Properties != null)
            {
                // Only the values are printed, separated by spaces, without their keys.
                return string.Join(" ", this.Properties.Select(p => p.Value));
            }

            return string.Empty;
        }
    }
}
