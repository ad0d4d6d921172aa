using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Module.WatchIntegration.Core.HI
{
    /// <summary>
    /// Data class used to carry interruption caused by the WatchOS compass or direction
    /// sound booster features. It has an interruption type and description of the cause.
    /// </summary>
    public class WatchInterruptionDto
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="WatchInterruptionDto"/>.
        /// </summary>
        /// <param name="type">Type of interruption, as defined in
        /// <see cref="WatchInterruptionType"/>.</param>
        /// <param name="description">Description of the interruption, describing whether
        /// the interruption value is enabled and whether the cause of the interruption is
        /// from the Compass or DirectionalSoundBoost feature.</param>
        public WatchInterruptionDto(WatchInterruptionType type, string description)
        {
            // The description is stored as given and may be null. Equals allows for a null
            // description.
            Type = type;
            Description = description;
        }

        /// <summary>
        /// Type of interruption, as defined in <see cref="WatchInterruptionType"/>.
        /// </summary>
        [JsonPropertyName("type")]
        public WatchInterruptionType Type { get; }

        /// <summary>
        /// Description of the interruption, describing whether the interruption
        /// value is enabled and whether the cause of the interruption is from the
        /// Compass or DirectionalSoundBoost feature.
        /// </summary>
        [JsonPropertyName("description")]
        public string Description { get; }

        /// <summary>
        /// Creates a hashcode based on the Type and Description
        /// of this instance.
        /// </summary>
        /// <returns>Hashcode of this instance.</returns>
        public override int GetHashCode()
        {
            return HashCode.Combine(Type, Description);
        }

        /// <summary>
        /// Compares this instance to an object and returns true if they are equal.
        /// They are deemed equal if the object is a <see cref="WatchInterruptionDto"/>
        /// and both the Type and Description of the objects are equal.
        /// </summary>
        /// <param name="obj">The object to compare this instance to.</param>
        /// <returns>True if this instance and obj are equal.</returns>
        public override bool Equals(object obj)
        {
            // Type is compared as an enum value and Description with ordinal string equality, so
            // text that differs only in case counts as a different interruption.
            return obj is WatchInterruptionDto other &&
                   Type.Equals(other.Type) &&
                   (Description?.Equals(other.Description) ?? other.Description == null);
        }
    }
}
