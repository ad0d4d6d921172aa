/*
 * Value-type key that identifies a property by its unit name plus its property name, so it can
 * index dictionaries. Equality is ordinal on both strings, and the hash combines both.
 */
using System;
using System.Globalization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal struct ParameterKey : IEquatable<ParameterKey>
    {
        /// <summary>
        /// Default struct value with both names null; it equals only other default keys, because
        /// the constructors refuse blank names.
        /// </summary>
        internal static ParameterKey Empty;

        private readonly string unitName;
        private readonly string propertyName;

        internal ParameterKey(string unitName, string propertyName)
        {
            if (String.IsNullOrWhiteSpace(unitName))
            {
                // Thrown for empty or whitespace names as well as null.
                throw new ArgumentNullException(nameof(unitName));
            }
            if (String.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            this.unitName = unitName;
            this.propertyName = propertyName;
        }

        internal ParameterKey(IPropertyDefinition propertyDefinition) : this(propertyDefinition.UnitName, propertyDefinition.Name) { }

        internal string UnitName => unitName;
        internal string PropertyName => propertyName;

        public bool Equals(ParameterKey other)
        {
            return String.Equals(unitName, other.unitName) && String.Equals(propertyName, other.propertyName);
        }

        public override bool Equals(Object obj)
        {
            return Equals((ParameterKey)obj);
        }

        public override int GetHashCode()
        {
            // XOR means a key and its swapped counterpart (unit and property names exchanged)
            // share a hash, though Equals still tells them apart.
            return unitName.GetHashCode() ^ propertyName.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "Unit={0}, Property={1}", unitName, propertyName);
        }

        public static bool operator ==(ParameterKey left, ParameterKey right) { return left.Equals(right); }

        public static bool operator !=(ParameterKey left, ParameterKey right) { return !(left == right); }
    }
}
