namespace Syrora.MpConfig
{
    /// <summary>
    /// Representation of instrument tree variations.
    /// </summary>
    public class AcousticsTree
    {
        /// <summary>
        /// All earpieces that can be applied for a combination of <see cref="Syrora.MpConfig.InstrumentsTree"/>: <see cref="Syrora.MpConfig.InstrumentsTree.InternalInstrumentModel"/> and <see cref="Syrora.MpConfig.InstrumentsTree.ReleasePackageVersion"/>
        /// </summary>
        public EarpieceRelation[] AvailableEarpieces;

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

            var val = (AcousticsTree)obj;
            // The earpieces are sorted by Earpiece and then compared with each element's Equals,
            // so order does not matter. Two null arrays are equal.
            return Comparers.ArrayEquals(this.AvailableEarpieces, val.AvailableEarpieces, x => x.Earpiece);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Equal trees hold the same number of earpieces, whatever their order.
            return this.AvailableEarpieces?.Length ?? 0;
        }

        /// <summary>
        /// Determines whether the specified <see cref="Syrora.MpConfig.AcousticsTree"/> instances are equal. If both are null they are considered  equal.
        /// </summary>
        /// <returns><c>true</c>, if both objects are null or both have same value, <c>false</c> otherwise.</returns>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        public static bool operator ==(AcousticsTree left, AcousticsTree right)
        {
            // object.Equals deals with nulls before calling the overridden Equals.
            return object.Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Syrora.MpConfig.AcousticsTree"/> instances are not equal.
        /// </summary>
        /// <returns><c>true</c>, if both of the instances has different values or only one is null, <c>false</c> otherwise.</returns>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        public static bool operator !=(AcousticsTree left, AcousticsTree right)
        {
            return !object.Equals(left, right);
        }
    }
}
