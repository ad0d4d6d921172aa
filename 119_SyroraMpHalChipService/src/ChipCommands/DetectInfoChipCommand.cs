/*
 * Control chip command holding detection results: integer detect and platform identifiers, Hiid
 * and additional detect values as read-only dictionaries, the Hiid interface version and an
 * instrument flag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// Double values and arrays are declared here so they can be serialized as object entries in
    /// the dictionaries.
    /// </summary>
    [DataContract]
    [KnownType(typeof(double))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    public class DetectInfoChipCommand : ChipCommand
    {
        public override string Name => "DetectInfoChipCommand";

        public override bool IsControlCommand => true;

        [DataMember]
        public int DetectInfo { get; set; }

        [DataMember]
        public int EsPlatformTargetUid { get; set; }

        [DataMember] 
        public IReadOnlyDictionary<string, object> Hiid { get; set; }

        [DataMember]
        public IReadOnlyDictionary<string, object> AdditionalDetectInfo { get; set; }

        [DataMember]
        public System.Version HiidInterfaceVersion { get; set; }

        [DataMember]
        public bool IsWfuInstrument { get; set; }
    }
}
#pragma warning restore 1591
