using System;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WatchIntegration.Core.HI
{
    /// <summary>
    /// Data class used to carry information about the state of volume merge on
    /// the hearing instrument.
    /// </summary>
    public class WatchVolumeMergeStatus
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="WatchVolumeMergeStatus"/>.
        /// </summary>
        /// <param name="isMergeAvailable">State indicating whether merge is available.</param>
        /// <param name="isMerged">State indicating whether merge is active.</param>
        public WatchVolumeMergeStatus(bool? isMergeAvailable, bool? isMerged)
        {
            // Both flags are three-state, and null means not known. Null is kept apart from false
            // in Equals and in the JSON output.
            IsMergeAvailable = isMergeAvailable;
            IsMerged = isMerged;
        }

        /// <summary>
        /// Indicates if the merge volume support is available.
        /// </summary>
        [JsonPropertyName("mergeAvailable")]
        public bool? IsMergeAvailable { get; }

        /// <summary>
        /// Indicates if the merge mode is taking place.
        /// </summary>
        [JsonPropertyName("merged")]
        public bool? IsMerged { get; }

        /// <summary>
        /// Creates a hashcode based on the isMerged and isMergeAvailable state
        /// of this instance.
        /// </summary>
        /// <returns>Hashcode of this instance.</returns>
        public override int GetHashCode()
        {
            // This hashes the same two fields that Equals compares, so equal statuses always hash
            // the same.
            return HashCode.Combine(IsMergeAvailable, IsMerged);
        }

        /// <summary>
        /// Compares this instance to an object and returns true if they are equal.
        /// They are deemed equal if the object is a <see cref="WatchVolumeMergeStatus"/>
        /// and both the isMergeAvailable and isMerged value are equal.
        /// </summary>
        /// <param name="obj">The object to compare this instance to.</param>
        /// <returns>True if this instance and obj are equal.</returns>
        public override bool Equals(object obj)
        {
            return obj is WatchVolumeMergeStatus vms &&
                   IsMerged.Equals(vms.IsMerged) &&
                   IsMergeAvailable.Equals(vms.IsMergeAvailable);
        }
    }
}
