/*
 * Serves as a lookup key that pairs an internal instrument model with a release package version,
 * which the base class reduces to major.minor, so 1.10.97 and 1.10 give equal keys. Two keys are
 * equal only when they have the exact same runtime type, the same base model and version, and the
 * same InternalInstrumentModel.
 */
using System;

namespace Syrora.MpConfig
{
    /// <remarks>
    /// This class is used internally and hence the public modifier of properties in this class is for exception/debugging purposes only.
    /// </remarks>
    internal class InternalInstrumentModelDependentDocumentLookup : ModelDependentDocumentLookup
    {
        public InternalInstrumentModelDependentDocumentLookup(string internalInstrumentModel, Version releasePackageVersion)
            : base(internalInstrumentModel, releasePackageVersion)
        {
            // The same string is also passed to the base as Model, so both properties always hold
            // one value.
            this.InternalInstrumentModel = internalInstrumentModel;
        }

        public string InternalInstrumentModel { get; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            
            if (!base.Equals(obj))
            {
                return false;
            }

            var other = (InternalInstrumentModelDependentDocumentLookup)obj;
            return string.Equals(this.InternalInstrumentModel, other.InternalInstrumentModel);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The base hash already XORs in this same string's hash, so XORing it again cancels it
            // and the result equals the version's hash. Different models at one version therefore
            // share a hash, and Equals separates them.
            return base.GetHashCode() ^ (this.InternalInstrumentModel?.GetHashCode() ?? 0);
        }

        /// <summary>
        /// object.Equals handles null operands before it calls the override.
        /// </summary>
        public static bool operator ==(InternalInstrumentModelDependentDocumentLookup left, InternalInstrumentModelDependentDocumentLookup right) => Equals(left, right);

        public static bool operator !=(InternalInstrumentModelDependentDocumentLookup left, InternalInstrumentModelDependentDocumentLookup right) => !Equals(left, right);

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{nameof(InternalInstrumentModelDependentDocumentLookup)} [{nameof(this.InternalInstrumentModel)}: {this.InternalInstrumentModel}, {nameof(this.ReleasePackageVersion)}: {this.ReleasePackageVersion}]";
        }
    }
}
