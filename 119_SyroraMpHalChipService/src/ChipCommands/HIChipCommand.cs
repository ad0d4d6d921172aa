using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

    // DataContract is placed on both the base class and all known/derived classes to possibly avoid a bug with DataContractSerializer.
    // ItemType is lost when serializing arrays, we are using base and known type attributes to "fix" this.
    [DataContract]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(byte[]))]
    public class HIChipCommand : ChipCommand
    {
        public HIChipCommand(bool isControlCommand = false, bool isInteractiveCommand = false)
        {
            if (isControlCommand && isInteractiveCommand)
            {
                throw new ArgumentException("A HIChipCommand cannot be both control and interactive command.");
            }

            Input = new Dictionary<string, object>();
            Output = new Dictionary<string, object>();
            IsControlCommand = isControlCommand;
            IsInteractiveCommand = isInteractiveCommand;
        }

        public override string Name => "HIChipCommand";
        public sealed override bool IsControlCommand { get; private protected set; }

        public sealed override bool IsInteractiveCommand { get; private protected set; }

        [DataMember]
        public string CommandName { get; set; }

        [DataMember]
        public IDictionary<string, object> Input { get; set; }

        [DataMember]
        public IDictionary<string, object> Output { get; set; }

        [DataMember]
        public int BundlingIdentifier { get; set; }
    }
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
}
#pragma warning restore 1591
