namespace Syrora.MpConfig
{
    /// <summary>
    /// Base type for Selection Gate types.
    /// </summary>
    public abstract class SelectionGate
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <inheritdoc/>
        public abstract override string ToString();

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

            var val = (SelectionGate)obj;
            // Names are compared ordinally and case-sensitively. Two null names are equal.
            return string.Equals(this.Name, val.Name);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return this.Name is null ? 0 : this.Name.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="Syrora.MpConfig.SelectionGate"/> instances are equal. If both are null they are considered  equal.
        /// </summary>
        /// <returns><c>true</c>, if both objects are null or both have same value, <c>false</c> otherwise.</returns>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        public static bool operator ==(SelectionGate left, SelectionGate right)
        {
            // Going through object.Equals lets the operator accept nulls without throwing.
            return object.Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Syrora.MpConfig.SelectionGate"/> instances are not equal.
        /// </summary>
        /// <returns><c>true</c>, if both of the instances has different values or only one is null, <c>false</c> otherwise.</returns>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        public static bool operator !=(SelectionGate left, SelectionGate right)
        {
            return !object.Equals(left, right);
        }
    }

    /// <summary>
    /// Represents a gate element containing a string value.
    /// </summary>
    public class SelectionGateString : SelectionGate
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value { get; set; }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // The base check already requires the exact same runtime type, so the cast below
            // cannot fail.
            if (!base.Equals(obj))
            {
                return false;
            }

            var val = (SelectionGateString)obj;
            return string.Equals(this.Value, val.Value);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var valueHash = this.Value != null ? this.Value.GetHashCode() : 0;
            // The value hash is XORed with the name hash. A null value contributes 0.
            return base.GetHashCode() ^ valueHash;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"{this.Name}: {this.Value}";
        }
    }

    /// <summary>
    /// Represents a gate element containing a integer value.
    /// </summary>
    public class SelectionGateInt : SelectionGate
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public int Value { get; set; }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            var val = (SelectionGateInt)obj;
            return this.Value == val.Value;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // XOR with the raw int keeps the hash cheap. A Value of 0 leaves the name hash
            // unchanged.
            return base.GetHashCode() ^ this.Value;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"{this.Name}: {this.Value}";
        }
    }

    /// <summary>
    /// Represents a gate element containing a double value.
    /// </summary>
    public class SelectionGateDouble : SelectionGate
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public double Value { get; set; }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            var val = (SelectionGateDouble)obj;
            // The comparison uses ==, so a NaN value never equals another NaN value.
            return this.Value == val.Value;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ this.Value.GetHashCode();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"{this.Name}: {this.Value}";
        }
    }
}
