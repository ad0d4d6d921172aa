/*
 * Control chip command that names a detect command and carries loosely typed Input and Output
 * dictionaries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// These known types let the serializer handle double, double[] and double[][] values stored as
    /// object entries in Input and Output.
    /// </summary>
    [DataContract]
    [KnownType(typeof(double))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    public class DetectChipCommand : ChipCommand
    {
        public override string Name => "DetectChipCommand";

        public override bool IsControlCommand => true;

        [DataMember]
        public string CommandName { get; set; }

        [DataMember]
        public IDictionary<string, object> Input { get; set; }

        [DataMember]
        public IDictionary<string, object> Output { get; set; }
    }
}
#pragma warning restore 1591
