/*
 * Named, typed value holder with an optional read-only flag and value equality over all four
 * parts. The constructor rejects a null or empty name with ArgumentNullException and stores the
 * value even when read-only, after which the Value setter throws InvalidOperationException.
 * ValueType is stored but not checked against Value, so Value may hold an object of another type.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    [DataContract]
    public class MediumProperty
    {
        private object objectValue;

        public MediumProperty(string name, Type type, object value, bool readOnly)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
            this.ValueType = type;
            this.objectValue = value;
            this.IsReadOnly = readOnly;
        }

        /// <summary>
        /// A property whose value can be changed later.
        /// </summary>
        public MediumProperty(string name, Type type, object value)
            : this(name, type, value, false)
        {
        }

        public string Name { get; }

        public Type ValueType { get; }

        public bool IsReadOnly { get; }

        public object Value
        {
            get
            {
                return objectValue;
            }

            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Value is read only.");
                }

                objectValue = value;
            }
        }

        public T ValueTyped<T>()
        {
            // Convert.ChangeType with the invariant culture converts on each call, so a stored
            // "42" yields 42 for ValueTyped<int>(); a value that is not IConvertible, cannot be
            // parsed, or is null for a value type throws.
            return (T)Convert.ChangeType(this.objectValue, typeof(T), CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as MediumProperty;

            if (other == null)
            {
                return false;
            }

            if (other.IsReadOnly == this.IsReadOnly && other.ValueType == this.ValueType && other.Name == this.Name)
            {
                // Values compare with Equals, so a boxed int 5 and a boxed long 5 are unequal, as
                // are two distinct arrays with the same contents.
                return other.Value == null ? this.Value == null : other.Value.Equals(this.Value);
            }

            return false;
        }

        public static bool operator ==(MediumProperty leftProperty, MediumProperty rightProperty)
        {
            if (leftProperty is null)
            {
                return rightProperty is null;
            }

            return leftProperty.Equals(rightProperty);
        }

        public static bool operator !=(MediumProperty leftProperty, MediumProperty rightProperty)
        {
            return !(leftProperty == rightProperty);
        }

        /// <summary>
        /// The hash includes the mutable Value, so changing Value on a property held in a
        /// hash-based collection leaves it stored under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            // Naive combination - not for high performance hash usage!
            return (this.Name?.GetHashCode() ?? 0) //// set 0 for null
                 ^ (this.ValueType?.GetHashCode() ?? 0)
                 ^ (this.Value?.GetHashCode() ?? 0)
                 ^ this.IsReadOnly.GetHashCode();
        }
    }
}
