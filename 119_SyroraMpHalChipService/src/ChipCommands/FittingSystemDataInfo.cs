/*
 * Serializable holder, not a chip command, that pairs a loosely typed Input dictionary with a
 * 16-bit checksum of fitting system data.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// Known types cover the int, int array, string and bool values that Input may hold.
    /// </summary>
    [DataContract]
    [KnownType(typeof(int))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(string))]
    [KnownType(typeof(bool))]
    public class FittingSystemDataInfo
    {
        [DataMember]
        public IDictionary<string, object> Input { get; set; }

        /// <summary>
        /// Checksum for the fitting system data.
        /// </summary>
        [DataMember]
        public ushort CheckSum { get; set; }
    }
}
#pragma warning restore 1591
