using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Program
{
    /// <summary>
    /// Data class used to carry information about options for the current hearing program.
    /// </summary>
    public class WatchProgramOptions
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="WatchProgramOptions"/>.
        /// </summary>
        /// <param name="isBoosterAvailable">State indicating whether sound booster option
        /// is available for the current hearing program.</param>
        /// <param name="remoteMicAvailable">State indicating whether remote mic
        /// is available.</param>
        /// <param name="boosterEnabled">State indicating whether the sound booster option
        /// is enabled for the current hearing program.</param>
        /// <param name="remoteMicEnabled">State indicating whether the remote mic is enabled.
        ///</param>
        public WatchProgramOptions(bool isBoosterAvailable,
                                   bool remoteMicAvailable,
                                   bool boosterEnabled,
                                   bool remoteMicEnabled)
        {
            // All four flags are plain bools with no link between them, so the code does not stop
            // BoosterEnabled from being true while IsBoosterAvailable is false.
            IsBoosterAvailable = isBoosterAvailable;
            RemoteMicAvailable = remoteMicAvailable;
            BoosterEnabled = boosterEnabled;
            RemoteMicEnabled = remoteMicEnabled;
        }

        /// <summary>
        /// State indicating whether sound booster option is available for the current
        /// hearing program.
        /// </summary>
        [JsonPropertyName("boosterAvailable")]
        public bool IsBoosterAvailable { get; }

        /// <summary>
        /// State indicating whether remote mic is available.
        /// </summary>
        [JsonPropertyName("remoteMicAvailable")]
        public bool RemoteMicAvailable { get; }

        /// <summary>
        /// State indicating whether the sound booster option is enabled for the
        /// current hearing program.
        /// </summary>
        [JsonPropertyName("boosterEnabled")]
        public bool BoosterEnabled { get; }

        /// <summary>
        /// State indicating whether the remote mic is enabled.
        /// </summary>
        [JsonPropertyName("remoteMicEnabled")]
        public bool RemoteMicEnabled { get; }

        /// <summary>
        /// Creates a hashcode based on the state of the isBoosterAvailable,
        /// remoteMicAvailable, boosterEnabled and remoteMicEnabled
        /// of this instance.
        /// </summary>
        /// <returns>Hashcode of this instance.</returns>
        public override int GetHashCode()
        {
            // The hash uses the same four fields that Equals compares, only in a different order.
            // Order matters for Combine but not for consistency, since equal instances still
            // produce equal hashes.
            return System.HashCode.Combine(IsBoosterAvailable, RemoteMicAvailable, 
                                           BoosterEnabled, RemoteMicEnabled);
        }

        /// <summary>
        /// Compares this instance to an object and returns true if they are equal.
        /// They are deemed equal if the object is a <see cref="WatchProgramOptions"/>
        /// and the isBoosterAvailable, remoteMicAvailable, boosterEnabled and remoteMicEnabled
        /// of both objects are equal.
        /// </summary>
        /// <param name="obj">The object to compare this instance to.</param>
        /// <returns>True if this instance and obj are equal.</returns>
        public override bool Equals(object obj)
        {
            // The result stays false for null or for any other type, so Equals never throws on a
            // foreign object.
            var equal = false;

            if (obj is WatchProgramOptions other)
            {
                equal = IsBoosterAvailable.Equals(other.IsBoosterAvailable) &&
                        BoosterEnabled.Equals(other.BoosterEnabled) &&
                        RemoteMicAvailable.Equals(other.RemoteMicAvailable) &&
                        RemoteMicEnabled.Equals(other.RemoteMicEnabled);
            }

            return equal;
        }
    }
}
