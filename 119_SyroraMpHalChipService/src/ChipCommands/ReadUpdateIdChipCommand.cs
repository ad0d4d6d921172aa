/*
 * Control chip command carrying an update id Guid; the same Guid type appears as UpdateId on the
 * image write command.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class ReadUpdateIdChipCommand : ChipCommand
    {
        public override string Name => "ReadUpdateIdChipCommand";

        public override bool IsControlCommand => true;

        [DataMember]
        public Guid UpdateId { get; set; }
    }
}
#pragma warning restore 1591
