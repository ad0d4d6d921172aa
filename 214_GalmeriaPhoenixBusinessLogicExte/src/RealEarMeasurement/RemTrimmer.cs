/*
 * Holds five settable properties describing a trimmer and compares instances by value. Two
 * instances are equal when all four strings match and the matrix flag matches. The hash code
 * combines the same five fields, so equal instances always hash alike.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
    public class RemTrimmer : IEquatable<RemTrimmer>
    {
        /// <summary>
        /// Unit of trimmer
        /// </summary>
        public string TrimmerUnit { get; set; }
        
        /// <summary>
        /// The trimmer name
        /// </summary>
        public string TrimmerName { get; set; }

        /// <summary>
        /// Spatial scope of the trimmer: Left | Right | None
        /// </summary>
        public string SystemPartScope { get; set; }

        /// <summary>
        /// Service Scope of the trimmer: User | Installer | Device | All 
        /// </summary>
        public string TrimmerScope { get; set; }

        /// <summary>
        /// Indicates if it's a matrix trimmer
        /// </summary>
        public bool IsMatrixTrimmer { get; set; }

        /// <summary>
        /// Compares field by field. string.Equals does an ordinal, case-sensitive match and treats
        /// two nulls as equal, so unset properties match each other.
        /// </summary>
        public bool Equals(RemTrimmer other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(TrimmerUnit, other.TrimmerUnit) &&
                   string.Equals(TrimmerName, other.TrimmerName) &&
                   string.Equals(SystemPartScope, other.SystemPartScope) &&
                   string.Equals(TrimmerScope, other.TrimmerScope) &&
                   Equals(IsMatrixTrimmer, other.IsMatrixTrimmer);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a derived instance never equals a base
            // instance through this overload.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((RemTrimmer)obj);
        }

        public override int GetHashCode()
        {
            // Lets the multiplication wrap on overflow instead of throwing under checked builds.
            unchecked
            {
                // A null string adds 0, consistent with Equals treating nulls as equal. Because
                // the hash reads mutable properties, an instance must not change while it is used
                // as a key.
                var hashCode = (TrimmerUnit != null ? TrimmerUnit.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (TrimmerName != null ? TrimmerName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (SystemPartScope != null ? SystemPartScope.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (TrimmerScope != null ? TrimmerScope.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ IsMatrixTrimmer.GetHashCode();
                return hashCode;
            }
        }
    }
}
