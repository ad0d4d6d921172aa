using System.Collections.Generic;
using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    // DataContract is placed on both the base class and all known/derived classes to possibly avoid a bug with DataContractSerializer.
    // ItemType is lost when serializing arrays, we are using base and known type attributes to "fix" this.
    [DataContract]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(byte[]))]
    [KnownType(typeof(Complex))]
    [KnownType(typeof(Complex[]))]
    [KnownType(typeof(Complex[][]))]
    public class ActionChipCommand : ChipCommand
    {
        public override string Name => "ActionChipCommand";

        [DataMember]
        public string ActionName { get; set; }

        [DataMember]
        public Dictionary<string, object> Input { get; set; }

        [DataMember]
        public Dictionary<string, object> Output { get; set; }
    }
}
#pragma warning restore 1591
