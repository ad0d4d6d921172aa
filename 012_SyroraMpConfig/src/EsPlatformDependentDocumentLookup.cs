/*
 * Serves as a lookup key that adds a platform target string to the model and release-version key
 * of its base class. Two keys are equal only when the base parts and the target all match. The
 * second class adds nothing to its base.
 */
using System;

namespace Syrora.MpConfig
{
    internal class EsPlatformDependentDocumentLookup : ModelDependentDocumentLookup
    {
        public string EsPlatformTarget { get; }

        public EsPlatformDependentDocumentLookup(string genericModel, Version releasePackageVersion, string esPlatformTarget)
            : base(genericModel, releasePackageVersion)
        {
            EsPlatformTarget = esPlatformTarget;
        }

        /// <summary>
        /// Equality needs the exact same runtime type, so a base-class key never equals this
        /// subclass, even when model and version match.
        /// </summary>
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            var other = (EsPlatformDependentDocumentLookup)obj;

            return string.Equals(EsPlatformTarget, other.EsPlatformTarget);
        }

        public override int GetHashCode()
        {
            // A null target hashes as zero. Keys whose base parts are equal and whose targets are
            // both null therefore get the same hash, as equal objects must.
            return base.GetHashCode() ^ (EsPlatformTarget?.GetHashCode() ?? 0);
        }

        /// <summary>
        /// Calls the static object.Equals, which deals with null on either side before it calls the
        /// overridden Equals.
        /// </summary>
        public static bool operator ==(EsPlatformDependentDocumentLookup left, EsPlatformDependentDocumentLookup right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(EsPlatformDependentDocumentLookup left, EsPlatformDependentDocumentLookup right)
        {
            return !Equals(left, right);
        }

        public override string ToString() =>
            $"{nameof(EsPlatformDependentDocumentLookup)} [GenericModel: {Model}, " +
            $"{nameof(ReleasePackageVersion)}: {ReleasePackageVersion}, {nameof(EsPlatformTarget)}: {EsPlatformTarget}]";
    }

    internal class GenericModelDependentDocumentLookup : ModelDependentDocumentLookup
    {
        public GenericModelDependentDocumentLookup(string genericModel, Version releasePackageVersion)
            : base(genericModel, releasePackageVersion)
        {
        }
    }
}
