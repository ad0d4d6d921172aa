/*
 * Control chip command that bundles image bytes, a magic word, driver bytes and a driver route, an
 * update id Guid and a vent string for one image write.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class WriteImageChipCommand : ChipCommand
    {
        public override string Name => "WriteImageChipCommand";

        public override bool IsControlCommand => true;

        [DataMember] public byte[] ImageBytes { get; set; }
        [DataMember] public byte[] MagicWord { get; set; }
        [DataMember] public byte[] DriverBytes { get; set; }
        [DataMember] public byte[] DriverRoute { get; set; }
        /// <summary>
        /// This is the same Guid type as UpdateId on ReadUpdateIdChipCommand.
        /// </summary>
        [DataMember] public Guid UpdateId { get; set; }
        [DataMember] public string Vent { get; set; }
    }
}
#pragma warning restore 1591
