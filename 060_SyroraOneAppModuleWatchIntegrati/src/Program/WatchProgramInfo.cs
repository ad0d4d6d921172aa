using Syrora.OneApp.Lib.InternalFramework;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Program
{
    /// <summary>
    /// Data class used to carry information about hearing programs.
    /// </summary>
    [Open]
    public class WatchProgramInfo
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="WatchProgramInfo"/> class.
        /// </summary>
        /// <param name="id">Unique ID for the hearing program.</param>
        /// <param name="name">Display name for the hearing program.</param>
        /// <param name="type">Type of hearing 
        /// program, as defined in <see cref="WatchProgramType"/>.</param>
        public WatchProgramInfo(string id, string name, WatchProgramType? type)
        {
            // Id and Name may be null. Equals and GetHashCode both allow for this, so such
            // instances still compare and hash without throwing.
            Id = id;
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Unique ID for the hearing program.
        /// </summary>
        [JsonPropertyName("id")]
        public string Id { get; }

        /// <summary>
        /// Display name for the hearing program.
        /// </summary>
        [JsonPropertyName("name")]
        public string Name { get; }

        /// <summary>
        /// Type of hearing program, as defined in <see cref="WatchProgramType"/>.
        /// </summary>
        [JsonPropertyName("type")]
        public WatchProgramType? Type { get; }

        /// <summary>
        /// Creates a hashcode based on the id, name and type of this instance.
        /// </summary>
        /// <returns>Hashcode of this instance.</returns>
        public override int GetHashCode()
        {
            // HashCode.Combine accepts null strings and a null Type, so this never throws for
            // partial program data.
            return System.HashCode.Combine(Id, Name, Type);
        }

        /// <summary>
        /// Compares this instance to an object and returns true if they are equal.
        /// They are deemed equal if the object is a <see cref="WatchProgramInfo"/>
        /// and the id, name and type of both objects are equal.
        /// </summary>
        /// <param name="obj">The object to compare this instance to.</param>
        /// <returns>True if this instance and obj are equal.</returns>
        public override bool Equals(object obj)
        {
            // String comparison here is ordinal and case-sensitive. Two programs whose names
            // differ only in case count as different programs.
            return obj is WatchProgramInfo wp &&
                   (Id?.Equals(wp.Id) ?? wp.Id == null) &&
                   (Name?.Equals(wp.Name) ?? wp.Name == null) &&
                   Type.Equals(wp.Type);
        }
    }
}
