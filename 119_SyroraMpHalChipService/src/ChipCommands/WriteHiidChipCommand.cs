/*
 * Chip command for writing Hiid: a dictionary of chip parameter values plus the HiidData that goes
 * with them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// Declares the value types expected inside ChipParameters so that the serializer can resolve
    /// the object entries.
    /// </summary>
    [DataContract]
    [KnownType(typeof(int))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(string))]
    [KnownType(typeof(bool))]
    public class WriteHiidChipCommand : ChipCommand
    {
        public override string Name => "WriteHiidChipCommand";

        [DataMember]
        public Dictionary<string, object> ChipParameters { get; set; }

        [DataMember]
        public HiidData HiidData { get; set; }
    }
}
#pragma warning restore 1591
