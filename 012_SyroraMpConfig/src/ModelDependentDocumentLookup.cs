using System;

namespace Syrora.MpConfig
{
    /// <remarks>
    /// This class is used internally and hence the public modifier of properties in this class is for exception/debugging purposes only.
    /// </remarks>
    internal class ModelDependentDocumentLookup
    {
        /// <summary>
        /// Only major and minor are kept, so 1.10.97 and 1.10 produce equal keys. A null
        /// releasePackageVersion throws.
        /// </summary>
        public ModelDependentDocumentLookup(string model, Version releasePackageVersion)
        {
            this.Model = model;
            this.ReleasePackageVersion = new Version(releasePackageVersion.Major, releasePackageVersion.Minor);
        }

        public string Model { get; }

        /// <summary>
        /// Release Package version corresponding to a document.
        /// </summary>
        /// <remarks>
        /// This class is only interested in the major and minor version numbers. For this reason an instance is always created using a major
        /// and minor version number.
        /// </remarks>
        public Version ReleasePackageVersion { get; }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match, so a base lookup never equals a derived one, even with the same
            // Model and version.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            var other = (ModelDependentDocumentLookup)obj;
            return string.Equals(this.Model, other.Model) &&
                   Equals(this.ReleasePackageVersion, other.ReleasePackageVersion);
        }

        public override int GetHashCode()
        {
            // XOR of the two hashes; either part being null contributes 0.
            return (this.Model?.GetHashCode() ?? 0) ^ (this.ReleasePackageVersion?.GetHashCode() ?? 0);
        }

        public static bool operator ==(ModelDependentDocumentLookup left, ModelDependentDocumentLookup right) => Equals(left, right);

        public static bool operator !=(ModelDependentDocumentLookup left, ModelDependentDocumentLookup right) => !Equals(left, right);

        public override string ToString()
        {
            return $"{nameof(ModelDependentDocumentLookup)} [{nameof(this.Model)}: {this.Model}, {nameof(this.ReleasePackageVersion)}: {this.ReleasePackageVersion}]";
        }
    }
}
