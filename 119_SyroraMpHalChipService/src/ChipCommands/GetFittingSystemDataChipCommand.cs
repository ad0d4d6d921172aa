/*
 * Chip command for fitting system data: it carries a 16-bit checksum, read-only input and end user
 * settings dictionaries, and an array of requested end user setting scopes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// Dictionary and ReadOnlyDictionary are listed so that dictionaries nested inside the object
    /// entries can also be serialized.
    /// </summary>
    [DataContract]
    [KnownType(typeof(int))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(string))]
    [KnownType(typeof(bool))]
    [KnownType(typeof(Dictionary<string, object>))]
    [KnownType(typeof(ReadOnlyDictionary<string, object>))]
    public class GetFittingSystemDataChipCommand : ChipCommand
    {
        public override string Name => "GetFittingSystemDataChipCommand";

        /// <summary>
        /// Gets or sets the checksum.
        /// </summary>
        /// <value>
        /// The checksum.
        /// </value>
        [DataMember]
        public ushort Checksum { get; set; }

        [DataMember]
        public IReadOnlyDictionary<string, object> Input { get; set; }

        [DataMember]
        public IReadOnlyDictionary<string, object> EndUserSettings { get; set; }

        /// <summary>
        /// A plain array, so the scopes keep their order when serialized.
        /// </summary>
        [DataMember]
        public string[] RequestedEndUserSettingScopes { get; set; }
    }
}
#pragma warning restore 1591
