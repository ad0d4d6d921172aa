namespace Syrora.MpHal.HearingInstrumentCore.Caching
{
    using System;

    /// <summary>
    /// Key used in the HIID Map, consisting of version and esPlatformTargetUid
    /// </summary>
    public sealed class HiidMapKey : IEquatable<HiidMapKey>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HiidMapKey"/> class.
        /// </summary>
        public HiidMapKey(Version version, int esPlatformTargetUid)
        {
            // Version may be null; Equals and GetHashCode both handle that case.
            this.Version = version;
            this.EsPlatformTargetUid = esPlatformTargetUid;
        }

        /// <summary>
        /// Gets ESPlatformTargetUid of generic model
        /// </summary>
        public int EsPlatformTargetUid { get; }

        /// <summary>
        /// Gets a GrandUnified Version of generic model
        /// </summary>
        public Version Version { get; }

        /// <summary>
        /// == operator
        /// </summary>
        /// <param name="left">Left side <see cref="HiidMapKey"/></param>
        /// <param name="right">Right side <see cref="HiidMapKey"/></param>
        /// <returns><b>True</b> if equal, otherwise <b>false</b>.</returns>
        public static bool operator ==(HiidMapKey left, HiidMapKey right)
        {
            // Static object.Equals handles null on either side before calling Equals(object).
            return Equals(left, right);
        }

        /// <summary>
        /// != operator
        /// </summary>
        /// <param name="left">Left side <see cref="HiidMapKey"/></param>
        /// <param name="right">Right side <see cref="HiidMapKey"/></param>
        /// <returns><b>True</b> if not equal, otherwise <b>false</b>.</returns>
        public static bool operator !=(HiidMapKey left, HiidMapKey right)
        {
            return !Equals(left, right);
        }

        /// <inheritdoc />
        public bool Equals(HiidMapKey other)
        {
            // Static object.Equals compares Version by value and treats two nulls as equal.
            return (this.EsPlatformTargetUid == other.EsPlatformTargetUid) && Equals(this.Version, other.Version);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check; since the class is sealed, this only rejects other types.
            if (obj.GetType() != this.GetType()) return false;

            return this.Equals((HiidMapKey)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // 397 spreads the uid before the XOR with the Version hash; a null Version contributes
            // 0.
            return (this.EsPlatformTargetUid * 397) ^ (this.Version != null ? this.Version.GetHashCode() : 0);
        }
    }
}
